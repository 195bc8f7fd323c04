using SimpleJSON;
using UnityEngine;

public class AttendanceShopInstantRewardItem : MonoBehaviour
{
    public PropertyIcon RewardIcon;
    public GameObject ReceivedObject;

    public void Init(JSONNode jReward, bool received)
    {
        RewardIcon.InitByRewardJSON(jReward);
        ReceivedObject.SetActive(received);
    }
}
