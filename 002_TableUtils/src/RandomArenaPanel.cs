using UnityEngine;

// 랜덤 아레나 화면. 보상 창이 떠 있으면 뒤로 가기는 보상 창부터 닫는다.
public class RandomArenaPanel : MonoBehaviourSingleton<RandomArenaPanel>
{
    public RandomArenaRewardPanel RandomArenaRewardPanel;

    void OnEnable()
    {
        RandomArenaRewardPanel.gameObject.SetActive(false);
    }
}
