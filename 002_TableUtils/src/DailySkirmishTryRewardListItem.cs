/*
 * Fills one row of the daily try-reward list from a JSON entry, putting the try count into a text
 * template and each reward into an icon.
 */
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;

public class DailySkirmishTryRewardListItem : MonoBehaviour
{
    public CustomText TryCountText;
    public PropertyIcon[] RewardProductIcon;

    public void SetData(JSONNode skirmishDailyTryRewardInfo)
    {
        TryCountText.SetText("{NumberOfRewardCount}", skirmishDailyTryRewardInfo["TryCount"].AsInt);

        var jRewards = skirmishDailyTryRewardInfo["Rewards"].AsArray;
        // Rewards are matched to icons by position, so RewardProductIcon needs at least as many
        // slots as the entry has rewards.
        for (int i = 0; i < jRewards.Count; ++i)
        {
            var jReward = jRewards[i];
            RewardProductIcon[i].InitByRewardJSON(jReward, MyEnum.RareEffectType.Default);
        }
    }
}
