using SimpleJSON;
using UnityEngine;

// 마스터 레벨 달성 보상 목록: UserLevelInfo 의 레벨마다 보상 하나, 받은 레벨(UsedLevel 까지)은 받음 표시.
public class UserLevelRewardListPopup : PopupBase
{
    public Transform Content;
    public UserLevelRewardListItem UserLevelRewardListItemPrefab;

    void OnEnable()
    {
        if (_isApplyDataComplete == false)
            return;

        Content.DestroyAllChildren();
        int usedLevel = MonoBehaviourSingleton<MyAccountInfo>.Instance.UsedLevel.Value;
        foreach (JSONNode jLevelInfo in TableUtils.Tables.UserLevelInfo.GetTable().Childs)
        {
            if (jLevelInfo["Rewards"].Count == 0)
                continue;

            Instantiate(UserLevelRewardListItemPrefab, Content).SetData(jLevelInfo, jLevelInfo["Level"].AsInt <= usedLevel);
        }
    }
}
