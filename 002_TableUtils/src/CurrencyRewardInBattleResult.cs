using UnityEngine;
using UnityEngine.UI;

public class CurrencyRewardInBattleResult : MonoBehaviour
{
    public Image CurrencyImage;
    public CustomText RewardText;

    public void Init(string currencyType, int reward, float delay)
    {
        CurrencyImage.sprite = MonoBehaviourSingleton<DynamicItem>.Instance.GetCostSprite(currencyType);
        RewardText.text = reward.ToString("N0");
    }
}
