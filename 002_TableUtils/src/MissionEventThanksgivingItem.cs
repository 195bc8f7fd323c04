/*
 * Shows one Thanksgiving mission row: its description, a fill bar and count toward the required
 * count, the first reward, and the shortcut button, receive button and cleared stamp as they
 * apply. Init stores the table row that the button handlers wired in Awake read later, so Init
 * must run before either button is clicked. Receiving sends the row's Index to the server and does
 * nothing with the response here.
 */
using System;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class MissionEventThanksgivingItem : CustomLayoutItem
{
    public CustomText Desc;
    public Image Progress;
    public CustomText Count;
    public PropertyIcon RewardIcon;
    public ExtendButton ShortCutButton;
    public ExtendButton ReceiveRewardButton;
    public GameObject Completed;

    private JSONNode _tableInfo;

    private void Awake()
    {
        // ショートカットボタン
        ShortCutButton.OnClickAsObservable()
            .TakeUntilDestroy(this)
            .Subscribe(_ =>
            {
                if (QuestInfoButton.ProcessQuickMenuInfo(_tableInfo["QuickMenuIndex"]))
                {
                    // 画面遷移した場合（特殊な画面遷移）
                }
            });
        // 報酬受け取りボタン
        ReceiveRewardButton.OnClickAsObservable()
            .TakeUntilDestroy(this)
            .Subscribe(_ =>
            {
                MonoBehaviourSingleton<HTTPNetworkManager>.Instance
                    .MissionEventThanksgiving_ReceiveReward_AsObservable(_tableInfo["Index"].Value)
                    .TakeUntilDestroy(this)
                    .Subscribe(__ =>
                    {
                    });
            });
    }

    private void OnEnable()
    {
    }

    public void Init(JSONNode tableInfo, JSONNode missionEventInfo)
    {
        var isShownClearedStamp = true;

        _tableInfo = tableInfo;

        // データの取得
        string countKey = tableInfo["Index"].Value + "Count";
        string rewardedKey = tableInfo["Index"].Value + "Rewarded";
        // When either progress key is missing Init returns, leaving the widgets as they were; keys
        // are Index plus a suffix, e.g. Index 3 gives 3Count and 3Rewarded.
        if (!missionEventInfo.ContainsKey(countKey) || !missionEventInfo.ContainsKey(rewardedKey))
        {
            return;
        }
        var count = missionEventInfo[countKey].AsInt;
        var rewarded = missionEventInfo[rewardedKey].AsBool;
        var countRequired = tableInfo["Count"].AsInt;

        // 設定
        Desc.SetText(tableInfo["Description"].Value);
        Progress.fillAmount = (float)count / (float)countRequired;
        Count.SetText(string.Format("{0}/{1}", count, countRequired));

        // 報酬アイコンの設定
        RewardIcon.InitByRewardJSON(tableInfo["Rewards"][0]);

        // ボタン表示制御
        ShortCutButton.SetActive(_tableInfo["QuickMenuIndex"].Count > 0 && count < countRequired);
        // The receive button shows only at exactly the required count with the reward not yet
        // taken, e.g. 5/5 unrewarded; the shortcut shows only below the count and when
        // QuickMenuIndex is non-empty.
        ReceiveRewardButton.SetActive(count == countRequired && !rewarded);
        // クリア押印を表示する
        Completed.SetActive(rewarded == isShownClearedStamp);
    }
}
