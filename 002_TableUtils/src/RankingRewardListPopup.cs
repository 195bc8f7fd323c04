using SimpleJSON;
using UnityEngine;

// 주간 랭킹 보상 목록: 고정 순위 보상 테이블(Rank)의 줄, 그 다음 상위 % 보상 테이블(Percent)의 줄.
public class RankingRewardListPopup : PopupBase
{
    public Transform Content;
    public RankingRewardListItem RankingRewardListItemPrefab;

    private string _fixedRankRewardsTableName;
    private string _ratedRankRewardsTableName;

    protected override void ApplyData()
    {
        base.ApplyData();

        _fixedRankRewardsTableName = (string)_data[0];
        _ratedRankRewardsTableName = (string)_data[1];
    }

    void OnEnable()
    {
        if (_isApplyDataComplete == false)
            return;

        Content.DestroyAllChildren();
        foreach (JSONNode jRewardInfo in JSONManager.GetSJObject(_fixedRankRewardsTableName, true).Childs)
        {
            Instantiate(RankingRewardListItemPrefab, Content).SetData("{NumberOfRank}", jRewardInfo["Rank"].AsInt, jRewardInfo["Rewards"]);
        }
        foreach (JSONNode jRewardInfo in JSONManager.GetSJObject(_ratedRankRewardsTableName, true).Childs)
        {
            Instantiate(RankingRewardListItemPrefab, Content).SetData("{HighRankingPercentile}", jRewardInfo["Percent"].AsInt, jRewardInfo["Rewards"]);
        }
    }
}
