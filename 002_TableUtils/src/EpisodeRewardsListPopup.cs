/*
 * Fills a popup list with one item per point reward of an episode difficulty, marking which ones
 * lie below the player's next reward threshold. ApplyData stores the episode keys from the popup's
 * data array, and OnEnable builds the list from them only once that data has been applied.
 */
using SimpleJSON;
using System.Collections.Generic;
using UnityEngine;

public class EpisodeRewardsListPopup : PopupBase
{
    public GameObject CampaignRewardsListItemPrefab;

    public GameObject Content;

    #region Properties

    private string _episodeIndex;

    private string _episodeDifficultyIndex;

    private MyEnum.EpisodeDifficultyType _episodeDifficulty;

    #endregion

    #region BaseClass

    protected override void ApplyData()
    {
        base.ApplyData();

        // Expects _data as episode index string, difficulty index string, then difficulty enum;
        // any other type or order makes these casts throw.
        _episodeIndex = (string)_data[0];
        _episodeDifficultyIndex = (string)_data[1];
        _episodeDifficulty = (MyEnum.EpisodeDifficultyType)_data[2];
    }

    void OnEnable()
    {
        if (_isApplyDataComplete == false)
            return;

        UpdateUI();
    }

    #endregion

    #region Main

    void UpdateUI()
    {
        // The list is built once; any later enable keeps the existing items.
        if (Content.transform.childCount != 0)
            return;

        List<JSONNode> rewardInfos = TableUtils.Tables.EpisodePointRewardInfo.GetEpisodePointRewardInfosBy(_episodeDifficultyIndex);

        var episodeInfo = EpisodeManager.GetEpisodeData(_episodeIndex, _episodeDifficulty);
        int currentPoint = episodeInfo["EpisodePoint"].AsInt;
        int pickPoint = episodeInfo["UsedEpisodePoint"].AsInt;

        JSONNode episodeDifficultyInfo = TableUtils.Tables.EpisodeDifficultyInfo.GetBy(_episodeIndex, _episodeDifficulty);
        string pointImage = episodeDifficultyInfo["PointImage"].Value;
        string pointImagePath = ResourceManager.GetEpisodeImagePath(pointImage);

        bool isRewardReceivable;
        int lastReceivedRewardsPoint;
        JSONNode nextRewardInfo = EpisodeRewardsStatus.GetNextRewardsInfo(_episodeDifficultyIndex, currentPoint, pickPoint, out isRewardReceivable, out lastReceivedRewardsPoint);
        // With no next reward, nextPoint stays at int.MaxValue, so every reward counts as picked.
        int nextPoint = int.MaxValue;
        if (nextRewardInfo != null)
            nextPoint = nextRewardInfo["RequirePoint"].AsInt;

        int count = 0;
        // Walks the table backwards. For entries A,B,C,D with C as next, unpicked D then C go
        // first, giving C,D. Picked B goes to the last slot and A just before it, giving C,D,A,B,
        // so each group keeps table order.
        for (int i = rewardInfos.Count - 1; i >= 0; i--)
        {
            JSONNode rewardInfo = rewardInfos[i];
            int requirePoint = rewardInfo["RequirePoint"].AsInt;

            bool isPicked = requirePoint < nextPoint;

            GameObject item = GameObject.Instantiate(CampaignRewardsListItemPrefab);
            item.transform.SetParent(Content.transform);
            item.transform.localScale = Vector3.one;
            item.GetComponent<CampaignRewardsListItem>().InitAsEpisode(rewardInfo, !isPicked, pointImagePath);

            if (isPicked)
            {
                count++;
                item.transform.SetSiblingIndex(Content.transform.childCount - count);
            }
            else
            {
                item.transform.SetAsFirstSibling();
            }
        }
    }

    #endregion
}
