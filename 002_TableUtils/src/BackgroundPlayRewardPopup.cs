/*
 * Builds a popup that shows the rewards of a background play run from a JSON node passed in as
 * popup data. ApplyData stores that node and then calls Init, so Init and _setTimeEvent can rely
 * on _jData being set. Init reads the Rewards array three ways: exp, gold and guild counts go to
 * text fields; the remaining rewards become icons after the withdrawn exp books and stamina are
 * taken out and event bonus rewards are merged in; the withdrawn amounts get their own icons. A
 * looping UI sound starts in Awake and is stopped by name in OnDestroy.
 */
using SimpleJSON;
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using UniRx;

public class BackgroundPlayRewardPopup : PopupBase
{
    public Transform RewardIconContainer;
    public GameObject RewardIconPrefab;

    public CustomText ExpText;
    public CustomText GoldText;

    public GameObject TimeEventRateUpIconContainer;
    public GameObject TimeEventForPveGameBonusReward;

    public GameObject WithdrawalExpBookContainer;
    public PrefabAttacher WithdrawalExpBookAttacher;

    public GameObject WithdrawalStaminaContainer;
    public PrefabAttacher WithdrawalStaminaAttacher;

    public CustomText GuildTokenText;       // 길드 토큰
    public CustomText GuildPointText;       // 길드 포인트

    private JSONNode _jData;

    protected override void Awake()
    {
        base.Awake();

        MonoBehaviourSingleton<SoundManager>.Instance.Play2D(SoundManager.GetUIAudioPath("UI_ClearTicket"), 0f);
    }

    protected override void ApplyData()
    {
        // The first data entry must be a JSONNode; the explicit cast throws for any other type.
        _jData = (JSONNode)_data[0];

        Init();
    }

    private void OnDestroy()
    {
        MonoBehaviourSingleton<SoundManager>.Instance.StopSingleAudio(SoundManager.GetUIAudioPath("UI_ClearTicket"));
    }

    private void Init()
    {
        // The withdrawal exp book is the ExpBookInfo entry with the smallest ExpAmount. For
        // amounts 100 and 500, the Index of the 100 entry is used. First throws if the table is
        // empty.
        string WithdrawalExpBookIndex = JSONManager.GetSJObject("ExpBookInfo").Childs.OrderBy(j => j["ExpAmount"].AsInt).First()["Index"].Value;

        GuildTokenText.SetActive(MonoBehaviourSingleton<MyAccountInfo>.Instance.IsJoinedGuild());
        GuildPointText.SetActive(MonoBehaviourSingleton<MyAccountInfo>.Instance.IsJoinedGuild());

        // Each try block falls back to "0" when no reward of that type exists, because First
        // throws on an empty sequence.
        try
        {
            ExpText.SetText(_jData["Rewards"].AsArray.GetAsList().Where(info => info["Type"].Value == "Exp").First()["Count"].Value);
        }
        catch
        {
            ExpText.SetText("0");
        }

        try
        {
            GoldText.SetText(_jData["Rewards"].AsArray.GetAsList().Where(info => info["Type"].Value == "Gold").First()["Count"].Value);
        }
        catch
        {
            GoldText.SetText("0");
        }

        try
        {
            GuildTokenText.SetText("{NumberOfGuildToken}", _jData["Rewards"].AsArray.GetAsList().Where(info => info["Type"].Value == "GuildToken").First()["Count"].Value);
        }
        catch
        {
            GuildTokenText.SetText("0");
        }

        try
        {
            GuildPointText.SetText("{NumberOfGuildPoint}", _jData["Rewards"].AsArray.GetAsList().Where(info => info["Type"].Value == "GuildPoint").First()["Count"].Value);
        }
        catch
        {
            GuildPointText.SetText("0");
        }

        _setTimeEvent();

        // This keeps only the types not already shown as text, and only those with a positive
        // count, so zero-count entries never become icons.
        List<JSONNode> rewards = _jData["Rewards"].AsArray.GetAsList().Where(j => j["Type"].Value != "Exp" && j["Type"].Value != "Gold" && j["Type"].Value != "GuildToken" && j["Type"].Value != "GuildPoint" && j["Count"].AsInt > 0).ToList();

        List<JSONNode> bonusRewards = new List<JSONNode>();

        if (_jData.ContainsKey("EventBonusRewardsForCampaignReward"))
        {
            bonusRewards = _jData["EventBonusRewardsForCampaignReward"].AsArray.GetAsList();
            // Each bonus node is flagged before it is merged, so the item it is handed to can tell
            // it apart from regular rewards.
            bonusRewards.ForEach(reward => { reward["IsBonus"].AsBool = true; });
        }
            
        for (int i = 0; i < rewards.Count; ++i)
        {
            JSONNode jReward = rewards[i];
            string Index = jReward.ContainsKey("Index") ? jReward["Index"].Value : string.Empty;
            if (jReward["Type"].Value == "ExpBook" && 
                Index == WithdrawalExpBookIndex && 
                _jData.ContainsKey("WithdrawalExpBookCount") && 
                _jData["WithdrawalExpBookCount"].AsInt > 0)
            {
                // The node in the list is the same node held in _jData, so the count is reduced in
                // place. A Count of 10 with 3 withdrawn becomes 7, and the 3 are shown in the
                // withdrawal container instead.
                jReward["Count"].AsInt -= _jData["WithdrawalExpBookCount"].AsInt;
            }

            if (jReward["Type"].Value == "Stamina" && _jData.ContainsKey("WithdrawalStamina") && _jData["WithdrawalStamina"].AsInt > 0)
            {
                jReward["Count"].AsInt -= _jData["WithdrawalStamina"].AsInt;
            }
        }

        Util.SubtractBonusRewards(rewards, bonusRewards);
        // Bonus rewards are appended after the regular ones, so their icons appear last.
        rewards.AddRange(bonusRewards);

        // Old icons are cleared first so that calling Init again does not duplicate them.
        RewardIconContainer.DestroyAllChildren();
        for (int i = 0; i < rewards.Count; ++i)
        {
            // Entries brought to zero or below by the withdrawal or bonus subtraction are skipped
            // here.
            if (rewards[i]["Count"].AsInt <= 0)
                continue;

            // Raid tokens are shown only when the menu config unlock condition passes.
            if (rewards[i]["Type"].Value == "RaidToken" && MonoBehaviourSingleton<MenuConfigManager>.Instance.CheckUnlockCondition("DisplayRaidTokenInBattleResult") == false)
                continue;

            GameObject obj = GameObject.Instantiate(RewardIconPrefab);
            obj.transform.SetParent(RewardIconContainer);

            obj.GetComponent<BackgroundPlayRewardItem>().Init(rewards[i]);
        }

        // The container is shown only for a positive withdrawal count and is hidden otherwise, so
        // a reused popup resets correctly.
        if (_jData.ContainsKey("WithdrawalExpBookCount") && _jData["WithdrawalExpBookCount"].AsInt > 0)
        {
            WithdrawalExpBookContainer.SetActive(true);
            WithdrawalExpBookAttacher.Get<PropertyIcon>().Init("ExpBook", WithdrawalExpBookIndex, _jData["WithdrawalExpBookCount"].AsInt);
        }
        else
        {
            WithdrawalExpBookContainer.SetActive(false);
        }

        if (_jData.ContainsKey("WithdrawalStamina") && _jData["WithdrawalStamina"].AsInt > 0)
        {
            WithdrawalStaminaContainer.SetActive(true);
            WithdrawalStaminaAttacher.Get<PropertyIcon>().Init("Stamina", string.Empty, _jData["WithdrawalStamina"].AsInt);
        }
        else
        {
            WithdrawalStaminaContainer.SetActive(false);
        }
    }

    private void _setTimeEvent()
    {
        // An absent or empty event id, or an id with no matching event data, hides the rate badge
        // container.
        string timeEventId = _jData.ContainsKey("ActiveTimeEventIdForCampaignReward") ? _jData["ActiveTimeEventIdForCampaignReward"].Value : string.Empty;

        if (string.IsNullOrEmpty(timeEventId))
        {
            TimeEventRateUpIconContainer.SetActive(false);
        }
        else
        {
            JSONNode timeEventInfo = MonoBehaviourSingleton<MyAccountInfo>.Instance.GetTimeEventDataById(timeEventId);

            if (timeEventInfo == null)
            {
                TimeEventRateUpIconContainer.SetActive(false);
            }
            else
            {
                // Every badge is hidden first, so any child that the lambda does not reach stays
                // hidden.
                for (int i = 0; i < TimeEventRateUpIconContainer.transform.childCount; i++)
                {
                    TimeEventRateUpIconContainer.transform.GetChild(i).SetActive(false);
                }

                int timeEventRateUpIconCount = 0;
                bool bActiveContainer = false;
                // The lambda takes the next child in order, so Gold uses child 0 and HeroExp uses
                // child 1, and the container needs at least two children. A badge shows only when
                // its rate is not 1. With gold 1.5 and exp 1, only the gold badge shows, and the
                // container turns on.
                Action<MyEnum.TimeEventRateUpType, float> setTimeEventRateUpIcon = (hotTimeEventRateType, rate) =>
                {
                    Transform timeEventRateUpIcon = TimeEventRateUpIconContainer.transform.GetChild(timeEventRateUpIconCount++);
                    timeEventRateUpIcon.SetActive(rate != 1f);
                    if (timeEventRateUpIcon.gameObject.activeSelf)
                    {
                        bActiveContainer = true;
                    }
                    timeEventRateUpIcon.GetComponent<PrefabAttacher>().Get<TimeEventRateUpIcon>().SetRate(hotTimeEventRateType, rate);
                };

                float goldRate = timeEventInfo["CustomParams"]["GoldRate"].AsFloat;
                float heroExpRate = timeEventInfo["CustomParams"]["HeroExpRate"].AsFloat;

                setTimeEventRateUpIcon.Invoke(MyEnum.TimeEventRateUpType.Gold, goldRate);
                setTimeEventRateUpIcon.Invoke(MyEnum.TimeEventRateUpType.HeroExp, heroExpRate);

                TimeEventRateUpIconContainer.SetActive(bActiveContainer);
            }
        }

        // The PvE bonus marker is hidden on every path through this method.
        TimeEventForPveGameBonusReward.SetActive(false);
    }
}
