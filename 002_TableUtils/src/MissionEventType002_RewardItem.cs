/*
 * Shows one slot of a tiered mission reward row, where the sub-table holds arrays of counts,
 * descriptions and rewards indexed by slot. Init compares the shared achieved and used counts with
 * the slot's threshold to set the can-receive and completed stamps, the bar and the buttons. Awake
 * wires the buttons to the stored row, so Init must run first; receiving sends the event and row
 * indices to the server.
 */
using System;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using System.Linq;

public class MissionEventType002_RewardItem : MonoBehaviour
{
    public CustomText Desc;
    public Image Progress;
    public CustomText Count;
    public PropertyIcon[] RewardIcons;
    public ExtendButton ShortCutButton;
    public ExtendButton ReceiveRewardButton;
    public GameObject ReceiveRewardEffect;
    public GameObject CanReceiveReward;
    public GameObject Completed;

    private string _missionEventIndex;
    private JSONNode _subTableInfo;
    private int _slotInSubTableInfo;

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

    public void Init(string missionEventIndex, JSONNode subTableInfo, int slot, JSONNode missionEventInfo)
    {
        _missionEventIndex = missionEventIndex;
        _subTableInfo = subTableInfo;
        _slotInSubTableInfo = slot;
     
        // データの取得
        string countKey = subTableInfo["Index"].Value + "Count";
        string usedCountKey = subTableInfo["Index"].Value + "UsedCount";
        if (!missionEventInfo.ContainsKey(countKey) || !missionEventInfo.ContainsKey(usedCountKey))
        {
            return;
        }
        var count = missionEventInfo[countKey].AsInt;
        var usedCount = missionEventInfo[usedCountKey].AsInt;
        var countRequired = subTableInfo["Count"][slot].AsInt;
	    
        // 設定
        Desc.SetText(subTableInfo["Desc"][slot].Value);

        // 報酬アイコンの設定
        for (int i = 0; i < RewardIcons.Length; i++)
        {
            if (i < subTableInfo["Rewards"][slot].Count)
            {
                RewardIcons[i].InitByRewardJSON(subTableInfo["Rewards"][slot][i]);
            }
            else
            {
                RewardIcons[i].SetActive(false);
            }
        }

        // 押印
        CanReceiveReward.SetActive(count >= countRequired);
        // With thresholds 3, 6, 10, a count of 7 and 3 used, slots 0 and 1 show as reachable and
        // only slot 0 as completed.
        Completed.SetActive(usedCount >= countRequired);

        if (Progress != null)
        {
            // Slots use an all-or-nothing bar and always leave the count text blank.
            Progress.fillAmount = Completed.activeSelf ? 1f : 0f;
        }
        Count.SetText(string.Empty);

        // ボタン表示制御
        ShortCutButton.SetActive(!Completed.activeSelf && _subTableInfo["QuickMenuIndex"].Count > 0 && count < countRequired);
        // Step from the previous slot's threshold, e.g. 3 for slot 1 with thresholds 3 and 6; slot
        // 0 uses its whole threshold.
        var diffCount = subTableInfo["Count"][slot].AsInt - (slot > 0 ? subTableInfo["Count"][slot - 1].AsInt : 0);
        ReceiveRewardButton.SetActive(!ShortCutButton.gameObject.activeSelf);
        // Receiving is allowed only for the next slot in order: the count must reach this
        // threshold and the used count must equal the previous threshold, e.g. slot 1 needs a
        // count of at least 6 and exactly 3 used.
        ReceiveRewardButton.interactable = count >= countRequired && usedCount == countRequired - diffCount;
        ReceiveRewardEffect.SetActive(count >= countRequired && usedCount == countRequired - diffCount);
    }
}
