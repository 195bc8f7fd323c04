using System.Linq;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;

public class RankingRewardListItem : MonoBehaviour
{
    public CustomText RankText;
    public PropertyIcon ProductIconPrefab;
    public RectTransform RT_RewardPanel;
    public HorizontalLayoutGroup HLG_RewardPanel;

    public void SetData(string rankText, int rank, JSONNode jRewards)
    {
        ProductIconPrefab.gameObject.SetActive(false);
        RankText.SetText(rankText, rank);
        PropertyIcon.DisplayReward(jRewards.Childs.ToList(), ProductIconPrefab, RT_RewardPanel, HLG_RewardPanel);
    }
}
