using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;

public class UserLevelRewardListItem : MonoBehaviour
{
    public CustomText LevelText;
    public PropertyIcon RewardIcon;
    public CustomText ReceivedText;

    public void SetData(JSONNode jLevelInfo, bool received)
    {
        LevelText.SetText("{Lv.}", jLevelInfo["Level"].AsInt);
        RewardIcon.InitByRewardJSON(jLevelInfo["Rewards"][0]);
        ReceivedText.SetText("{RewardReceived}");
        ReceivedText.SetActive(received);
    }
}
