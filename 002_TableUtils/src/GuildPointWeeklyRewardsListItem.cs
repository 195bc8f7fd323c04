using System.Linq;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;

public class GuildPointWeeklyRewardsListItem : TileListItemBase
{
    public CustomText RequirePointText;
    public PropertyIcon ProductIconPrefab;
    public RectTransform RT_RewardPanel;
    public HorizontalLayoutGroup HLG_RewardPanel;

    public void SetData(JSONNode rewardInfo)
    {
        ProductIconPrefab.gameObject.SetActive(false);
        RequirePointText.text = rewardInfo["RequirePoint"].AsInt.toGN();
        PropertyIcon.DisplayReward(rewardInfo["Rewards"].Childs.ToList(), ProductIconPrefab, RT_RewardPanel, HLG_RewardPanel);
    }
}
