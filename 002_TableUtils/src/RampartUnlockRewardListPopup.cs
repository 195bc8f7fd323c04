using SimpleJSON;
using UnityEngine;

// 성벽 최초 완료 보상 목록: 난이도마다 하나, 지금 받을 난이도 보상보다 낮은 난이도의 보상은 받은 것.
public class RampartUnlockRewardListPopup : PopupBase
{
    public Transform Content;
    public RampartUnlockRewardListItem RampartUnlockRewardListItemPrefab;

    private int _curUnlockedDifficultyLevel;

    protected override void ApplyData()
    {
        base.ApplyData();

        _curUnlockedDifficultyLevel = (int)_data[0];
    }

    void OnEnable()
    {
        if (_isApplyDataComplete == false)
            return;

        Content.DestroyAllChildren();
        foreach (JSONNode jRewardInfo in JSONManager.GetSJObject("RampartUnlockRewardInfo").Childs)
        {
            Instantiate(RampartUnlockRewardListItemPrefab, Content).Init(jRewardInfo, jRewardInfo["DifficultyLevel"].AsInt >= _curUnlockedDifficultyLevel);
        }
    }
}
