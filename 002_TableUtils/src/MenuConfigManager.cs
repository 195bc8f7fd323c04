using SimpleJSON;

public class MenuConfigManager : MonoBehaviourSingleton<MenuConfigManager>
{
    // MenuConfigInfo 의 해금 조건(유저 레벨, 캠페인 클리어)을 만족했는지. 표에 없는 메뉴는 항상 열려 있음
    public bool CheckUnlockCondition(string menuIndex, bool showMessage = true)
    {
        JSONNode jMenuConfig = TableUtils.Tables.MenuConfigInfo.Get(menuIndex);
        if (jMenuConfig == null || jMenuConfig.IsEmpty())
            return true;

        int unlockUserLevel = jMenuConfig["UnlockUserLevel"].AsInt;
        if (MonoBehaviourSingleton<MyAccountInfo>.Instance.Level.Value < unlockUserLevel)
        {
            if (showMessage)
                MonoBehaviourSingleton<DialogManager>.Instance.CreateMessage("MenuUnlockCondition_UserLevel", unlockUserLevel);
            return false;
        }

        JSONNode jUnlockCampaign = jMenuConfig["UnlockCampaign"];
        if (jUnlockCampaign.IsEmpty() == false && MonoBehaviourSingleton<MyAccountInfo>.Instance.CampaignProgress.Value != null
            && MonoBehaviourSingleton<MyAccountInfo>.Instance.IsCampaignGameCleared(jUnlockCampaign["Difficulty"].Value + "Campaign", jUnlockCampaign["Act"].AsInt, jUnlockCampaign["Step"].AsInt) == false)
        {
            if (showMessage)
                MonoBehaviourSingleton<DialogManager>.Instance.CreateMessage("MenuUnlockCondition_Campaign", jUnlockCampaign["Act"].AsInt, jUnlockCampaign["Step"].AsInt);
            return false;
        }

        return true;
    }
}
