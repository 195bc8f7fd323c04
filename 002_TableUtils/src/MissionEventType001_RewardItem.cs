/*
 * Shows one repeatable mission reward row. Init reads the achieved and used counts for the
 * sub-table row, treating progress as the part not yet spent on rewards, and chooses normal or
 * extra reward icons, the completed stamp, the progress text and which button is live. The buttons
 * wired in Awake read the index and row that Init stores, so Init must run first; receiving sends
 * both indices to the server.
 */
using System;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using System.Linq;

public class MissionEventType001_RewardItem : MonoBehaviour
{
    public CustomText Desc;
    public Image Progress;
    public CustomText Count;
    public PropertyIcon[] RewardIcons;
    public ExtendButton ShortCutButton;
    public ExtendButton ReceiveRewardButton;
    public GameObject ReceiveRewardEffect;
    public GameObject Completed;

    private string _missionEventIndex;
    private JSONNode _subTableInfo;
    private int _currentCount;
    private int _currentUsedCount;
    private int _currentNotUsedCount;
    private int _canReceiveRewardCount;
    private int _rewardLimitCount;
    private int _rewardLimitUsedCount;

    private void Awake()
    {
        // ショートカットボタン
        ShortCutButton.OnClickAsObservable()
            .TakeUntilDestroy(this)
            .Subscribe(_ =>
            {
                QuestInfoButton.ProcessQuickMenuInfo(_subTableInfo["QuickMenuIndex"]);
            });
        // 報酬受け取りボタン
        ReceiveRewardButton.OnClickAsObservable()
            .TakeUntilDestroy(this)
            .Subscribe(_ =>
            {
                MonoBehaviourSingleton<HTTPNetworkManager>.Instance
                    .MissionEventType002_ReceiveReward_AsObservable(_missionEventIndex, _subTableInfo["Index"].Value)
                    .TakeUntilDestroy(this)
                    .Subscribe(__ =>
                    {
                    });
            });
    }

    private void OnEnable()
    {
    }

    public void Init(string missionEventIndex, JSONNode subTableInfo, JSONNode missionEventInfo)
    {
        _missionEventIndex = missionEventIndex;
        _subTableInfo = subTableInfo;
     
        // データの取得
        string countKey = subTableInfo["Index"].Value + "Count";
        string usedCountKey = subTableInfo["Index"].Value + "UsedCount";
        if (!missionEventInfo.ContainsKey(countKey) || !missionEventInfo.ContainsKey(usedCountKey))
        {
            return;
        }
        _currentCount = missionEventInfo[countKey].AsInt;
        _currentUsedCount = missionEventInfo[usedCountKey].AsInt;
        // Progress not yet spent on a reward, e.g. count 7 with 5 used leaves 2 toward the next
        // one.
        _currentNotUsedCount = _currentCount - _currentUsedCount;
        _canReceiveRewardCount = subTableInfo["Count"].AsInt;
        _rewardLimitCount = subTableInfo["RewardLimitCount"].AsInt;
        // Total uses allowed before the limit, e.g. Count 5 and RewardLimitCount 3 give 15.
        _rewardLimitUsedCount = _rewardLimitCount * _canReceiveRewardCount;

        // 設定
        Desc.SetText(subTableInfo["Desc"].Value);

        // 報酬アイコンの設定
        if (_currentUsedCount < _rewardLimitUsedCount || subTableInfo["ExtraRewards"].Count == 0)
        {
            // Normal rewards show until the used count reaches the limit, or always when there are
            // no extra rewards; icons beyond the reward list are hidden.
            for (int i = 0; i < RewardIcons.Length; i++)
            {
                if (i < subTableInfo["Rewards"].Count)
                {
                    RewardIcons[i].InitByRewardJSON(subTableInfo["Rewards"][i]);
                }
                else
                {
                    RewardIcons[i].SetActive(false);
                }
            }
        }
        else
        {
            // Once the limit is reached and extra rewards exist, those replace the normal ones.
            for (int i = 0; i < RewardIcons.Length; i++)
            {
                if (i < subTableInfo["ExtraRewards"].Count)
                {
                    RewardIcons[i].InitByRewardJSON(subTableInfo["ExtraRewards"][i]);
                }
                else
                {
                    RewardIcons[i].SetActive(false);
                }
            }
        }

        // The stamp shows only when there are no extra rewards and the used count sits exactly at
        // the limit, e.g. 15 of 15.
        Completed.SetActive(subTableInfo["ExtraRewards"].Count == 0 &&  _currentUsedCount == _rewardLimitUsedCount);

        if (Progress != null)
        {
            // A completed row shows a full bar and blank count text; otherwise 2 unused of 5
            // needed fills 0.4 and reads 2/5.
            Progress.fillAmount = Completed.activeSelf ? 1f : (float)_currentNotUsedCount / (float)_canReceiveRewardCount;
        }
        Count.SetText(Completed.activeSelf ? string.Empty : string.Format("{0}/{1}", _currentNotUsedCount, _canReceiveRewardCount));

        // ボタン表示制御
        ShortCutButton.SetActive(!Completed.activeSelf && _subTableInfo["QuickMenuIndex"].Count > 0 && _currentNotUsedCount < _canReceiveRewardCount);
        // The receive button takes the shortcut's place, and it and its effect are live only when
        // not completed and unused progress has reached the count.
        ReceiveRewardButton.SetActive(!ShortCutButton.gameObject.activeSelf);
        ReceiveRewardButton.interactable = !Completed.activeSelf && !(_currentNotUsedCount < _canReceiveRewardCount);
        ReceiveRewardEffect.SetActive(!Completed.activeSelf && !(_currentNotUsedCount < _canReceiveRewardCount));
    }
}
