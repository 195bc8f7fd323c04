/*
 * Shows the result popup after a skirmish win. ApplyData reads the JSON passed as the first popup
 * data item. If the record rank improved, it shows the best-rank update panel and any
 * SkirmishToken rewards; otherwise it shows the plain previous-rank panel. It then fills in the
 * current rank and how many places were gained. Disabling the popup reports
 * SkirmishBestRankPopupClose to GuideManager.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;

public class SkirmishWinPopup : PopupBase
{
    public GameObject UpdatePrevRankPanel;
    public GameObject PrevRankPanel;
    public GameObject BastRankRewardPanel;
    public CustomText UpdatePrevBestRank;
    public CustomText UpdateCurrBestRank;
    public CustomText PrevBestRank;
    public CustomText CurrentRank;
    public CustomText Change;
    public PropertyIcon ProductIconPrefab;

    public RectTransform RT_RecordRewardPanel;
    public HorizontalLayoutGroup HLG_RecordRewardPanel;

    public RectTransform RT_RewardPanel;
    public HorizontalLayoutGroup HLG_RewardPanel;

    protected override void ApplyData()
    {
        var jData = (JSONNode)_data[0];

        // A smaller rank number is better, so FromRecordRank greater than ToRecordRank means a new
        // best, for example 50 to 30.
        if (jData["FromRecordRank"].AsInt > jData["ToRecordRank"].AsInt)
        {
            UpdatePrevBestRank.SetText("{NumberOfRank}", jData["FromRecordRank"].AsInt);
            UpdateCurrBestRank.SetText("{NumberOfRank}", jData["ToRecordRank"].AsInt);

            List<JSONNode> recordReward = Util.CollectReward(jData, "SkirmishToken");
            // The reward panel is shown only when the collected list has entries.
            if (recordReward.Count > 0)
            {
                PropertyIcon.DisplayReward(recordReward, ProductIconPrefab, RT_RecordRewardPanel, HLG_RecordRewardPanel);
                BastRankRewardPanel.gameObject.SetActive(true);
            }
            else
            {
                BastRankRewardPanel.gameObject.SetActive(false);
            }

            UpdatePrevRankPanel.gameObject.SetActive(true);
            PrevRankPanel.gameObject.SetActive(false);
        }
        else
        {
            UpdatePrevRankPanel.gameObject.SetActive(false);
            PrevRankPanel.gameObject.SetActive(true);
            BastRankRewardPanel.gameObject.SetActive(false);
        }

        PrevBestRank.SetText("{NumberOfRank}", jData["FromRecordRank"].AsInt);

        var fromRank = jData["FromRank"].AsInt;
        var toRank = jData["ToRank"].AsInt;
        // toRank is capped at fromRank, so Change is never negative: going from 20 to 25 shows 20
        // and 0, while going from 20 to 12 shows 12 and 8.
        toRank = System.Math.Min(fromRank, toRank);      // 이상승한 순위를 표시하는걸로... ㅡ.ㅡ;

        CurrentRank.SetText("{NumberOfRank}", toRank);
        Change.text = (fromRank - toRank).ToString();
    }

    void OnEnable()
    {
    }

    void OnDisable()
    {
        MonoBehaviourSingleton<GuideManager>.Instance.OnWaitEvent("SkirmishBestRankPopupClose");
    }
}
