/*
 * Account-side helpers for a singleton that mostly read and rewrite reactive properties on
 * `MyAccountInfo.Instance`. They work out one hero collection set status per table group from
 * owned heroes, and filter time events by kind and active state through `Util.GetTimeEventState`.
 * They also rebuild hero alarm lists, campaign progress, event shop purchase maps, chat macros and
 * popup notices. Popup notice display is split in two: `GetCurrentPopupNoticeInfo` picks a notice,
 * and `GetForceShowCurrentPopupNoticeInfo` checks it against the ids that `OnReadPopupNotice`
 * saved to a string setting. Purchase throttling is shared between `CanNotBuy` and `SaveBuyAt`
 * through `_boughtShopAt`.
 */
using BestHTTP;
using SimpleJSON;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UniRx;

public partial class MyAccountInfo : MonoBehaviourSingleton<MyAccountInfo>
{
    /// <summary>
    /// Rebuilds the status map with one entry per distinct GroupIndex. Table rows are keyed
    /// "{GroupIndex}_{Sequence}", and the row checked depends on the account's stored Sequence for
    /// that group.
    /// </summary>
    private void RefreshAllHeroCollectionSetStatus()
    {
        AllHeroCollectionSetStatus.Clear();

        JSONNode heroCollectionSetInfos = TableUtils.Tables.HeroCollectionSetInfo.GetTable();
        // GroupBy followed by First keeps one row per group. That row is used only for its
        // GroupIndex, so each group is processed exactly once.
        var grouped = heroCollectionSetInfos.Childs.GroupBy(info => info["GroupIndex"].Value).Select(group => group.First());
        grouped.ToList().ForEach(csvInfo =>
        {
            int current = 1;
            string groupIndex = csvInfo["GroupIndex"].Value;
            // The table is scanned again for each group to find the highest SequenceInGroup. For
            // example, a group "A" with rows at sequences 1, 2 and 3 gives max = 3.
            int max = TableUtils.Tables.HeroCollectionSetInfo.GetTable().Childs.Where(info => info["GroupIndex"].Value == groupIndex).Max(info => info["SequenceInGroup"].AsInt);

            JSONNode CsvHeroCollectionSetInfo = null;
            MyEnum.HeroCollectionSetStatus status = MyEnum.HeroCollectionSetStatus.NeedMoreHero;

            string heroCollectionSetIndex;
            // The lambda reads the captured CsvHeroCollectionSetInfo and writes the captured
            // status, so the row must be assigned before it is invoked. TrueForAll returns true on
            // an empty list, so a row with no HeroEvolveIndices yields CanReceiveReward.
            Action StatusCheckRoutine = () =>
            {
                if (CsvHeroCollectionSetInfo["HeroEvolveIndices"].AsArray.GetAsList().TrueForAll(heroEvolveIndex => {
                    if (IsHaveOwnedHeroIndex_IncludingUpperEvolveGrade(heroEvolveIndex)) {
                        return true;
                    }
                    return false;
                }))
                {
                    status = MyEnum.HeroCollectionSetStatus.CanReceiveReward;
                }
                else
                {
                    status = MyEnum.HeroCollectionSetStatus.NeedMoreHero;
                }
                return;
            };

            // With max = 3, a stored Sequence of 2 checks row "A_3" against owned heroes. A stored
            // Sequence of 3 marks the group Completed without checking any heroes.
            if (MyAccountInfo.Instance.HeroCollectionSetDictionary.Value.ContainsKey(groupIndex))
            {
                current = MyAccountInfo.Instance.HeroCollectionSetDictionary.Value[groupIndex]["Sequence"].AsInt;

                if (current == max) // 마지막을 받았니?
                {
                    heroCollectionSetIndex = $"{groupIndex}_{current}";
                    CsvHeroCollectionSetInfo = TableUtils.Tables.HeroCollectionSetInfo.Get(heroCollectionSetIndex);
                    status = MyEnum.HeroCollectionSetStatus.Completed;
                }
                else
                {
                    heroCollectionSetIndex = $"{groupIndex}_{current + 1}";
                    CsvHeroCollectionSetInfo = TableUtils.Tables.HeroCollectionSetInfo.Get(heroCollectionSetIndex);
                    StatusCheckRoutine.Invoke();
                }
            }
            else
            {
                // The group has no stored record, so current is still 1 and row "A_1" is the one
                // checked.
                heroCollectionSetIndex = $"{groupIndex}_{current}";
                CsvHeroCollectionSetInfo = TableUtils.Tables.HeroCollectionSetInfo.Get(heroCollectionSetIndex);
                StatusCheckRoutine.Invoke();
            }
            
            // Each group index reaches this point once per pass, and the map was cleared at the
            // start, so Add never meets an existing key here.
            AllHeroCollectionSetStatus.Add(groupIndex, status);
            return;
        });
    }
    
    [Obsolete("GetTimeEventsBy 사용 권장")]
    public List<JSONNode> GetTimeEventsByWhat(MyEnum.TimeEventWhat what)
    {
        var w = what.ToString();
        var r = MyAccountInfo.Instance.TimeEventDatas.Value.FindAll(item => item["What"].Value == w);
        return r;
    }
	
	/// <summary>
	/// Keeps nodes whose What equals the enum's name. With activeOnly set, only AlwaysActive and
	/// TimeLimitedActive states pass. The optional predicate is applied last, to the raw nodes. The
	/// result is a new list, which is empty when nothing matches.
	/// </summary>
	public List<JSONNode> GetTimeEventsByWhat(MyEnum.TimeEventWhat what, bool activeOnly, System.Predicate<JSONNode> findAll = null)
	{
		var w = what.ToString();
		List<JSONNode> lst = new List<JSONNode>();
		for (var i = 0; i < MyAccountInfo.Instance.TimeEventDatas.Value.Count; ++i)
		{
			var node = MyAccountInfo.Instance.TimeEventDatas.Value[i];
			if (node["What"].Value == w)
			{
				TimeEventState state = Util.GetTimeEventState(node);
				if (activeOnly)
				{
					if (state.TimeEventStateType == MyEnum.TimeEventStateType.AlwaysActive ||
						 state.TimeEventStateType == MyEnum.TimeEventStateType.TimeLimitedActive)
					{
						lst.Add(node);
					}
				}
				else
				{
					lst.Add(node);
				}
			}
		}
		if (findAll != null)
			lst = lst.FindAll(findAll);
		return lst;
	}
	/// <summary>
	/// Uses the same filter as the node-returning overload but collects the computed TimeEventState
	/// values, so the predicate can test state fields instead of raw JSON.
	/// </summary>
	public List<TimeEventState> GetTimeEventsBy(MyEnum.TimeEventWhat what, bool activeOnly, System.Predicate<TimeEventState> findAll = null)
	{
		var w = what.ToString();
		List<TimeEventState> lst = new List<TimeEventState>();
		for (var i = 0; i < MyAccountInfo.Instance.TimeEventDatas.Value.Count; ++i)
		{
			var node = MyAccountInfo.Instance.TimeEventDatas.Value[i];
			if (node["What"].Value == w)
			{
				TimeEventState state = Util.GetTimeEventState(node);
				if (activeOnly)
				{
					if (state.TimeEventStateType == MyEnum.TimeEventStateType.AlwaysActive ||
						 state.TimeEventStateType == MyEnum.TimeEventStateType.TimeLimitedActive)
					{
						lst.Add(state);
					}
				}
				else
				{
					lst.Add(state);
				}
			}
		}
		if (findAll != null)
			lst = lst.FindAll(findAll);
		return lst;
	}
	/// <summary>
	/// Returns the first match in TimeEventDatas order, or default(TimeEventState) when the
	/// filtered list is empty.
	/// </summary>
	public TimeEventState GetTimeEventBy(MyEnum.TimeEventWhat what, bool activeOnly, System.Predicate<TimeEventState> findAll = null)
	{
		var lst =GetTimeEventsBy(what, activeOnly, findAll);
		if (lst.Count == 0)
			return default(TimeEventState);
		return lst[0];
	}

    public struct CampaignContinuousGameInfoCondition
    {
        public int MaxPlayCount;
        public bool MaxLevel;
        public bool Defeat;
        public bool GetReward;
        public JSONNode RewardInfo;
    };

    public struct MagicTowerContinuousGameInfoCondition
    {
        public bool Defeat;
    }

    public bool CanNotBuy()
	{
        // Compares against local DateTime.Now. A buy at 10:00:00.2 followed by a check at
        // 10:00:00.9 is 0.7 s apart, so the call shows the message and returns true. When a call
        // is allowed, it stamps the time, which starts a new one-second window.
        var canNotBuy = (DateTime.Now - _boughtShopAt) < TimeSpan.FromSeconds(1);
        if (canNotBuy)
        {
            DialogManager.Instance.CreateMessage("CanNotBuyInShortTime");
        }
        else
        {
            MyAccountInfo.Instance.SaveBuyAt();
        }
        return canNotBuy;
	}

    /// <summary>
    /// Walks evolve grades from the given index's grade up to Epic as consecutive integers,
    /// building each grade's evolve index for the same hero. It returns true at the first one found
    /// in the collection. An index at grade g is therefore satisfied by owning any grade from g
    /// through Epic.
    /// </summary>
    public bool IsHaveOwnedHeroIndex_IncludingUpperEvolveGrade(string heroEvolveIndex)
    {
        // 상위 Evolve 하나라도 소지중인 경우
        var heroEvolveInfo = HeroData.GetHeroEvolveInfo(heroEvolveIndex);
        int evolveGrade = heroEvolveInfo["EvolveGrade"].AsInt;
        string heroIndex = heroEvolveInfo["HeroIndex"].Value;

        for (int evolveGradeiter = evolveGrade; evolveGradeiter <= (int)MyEnum.HeroEvolveGrade.Epic; ++evolveGradeiter)
        {
            string tmpHeroEvolveIndex = HeroData.GetHeroEvolveIndex(heroIndex, evolveGradeiter);
            if (HeroCollectionDictionary.Value.ContainsKey(tmpHeroEvolveIndex))
                return true;
        }
        return false;
    }

    /// <summary>
    /// Unlike the grade-bounded check above, this scans every grade from Common to Epic, so owning
    /// the hero at any grade returns true.
    /// </summary>
    public bool IsEnableHeroRaingWrite(string heroIndex)
    {
        for (int i = (int)MyEnum.HeroEvolveGrade.Common; i <= (int)MyEnum.HeroEvolveGrade.Epic; ++i)
        {
            string heroEvolveIndex = HeroData.GetHeroEvolveIndex(heroIndex, i);

            if (HeroCollectionDictionary.Value.ContainsKey(heroEvolveIndex))
                return true;
        }
        return false;
    }
    #region Login
    private static string _playerPrefsVersion = "2";
	#endregion

	#region Time Event
	/// <summary>
	/// List.Find returns the first node with a matching Id, or null when none matches.
	/// </summary>
	public JSONNode GetTimeEventDataById(string id)
    {
        var r = MyAccountInfo.Instance.TimeEventDatas.Value.Find(item => item["Id"].Value == id);
        return r;
    }
    
    /// <summary>
    /// Matches on the Index field rather than Id. The first match wins and null is returned when
    /// there is none.
    /// </summary>
    public JSONNode GetTimeEventDataByIndex(string index)
    {
        var r = MyAccountInfo.Instance.TimeEventDatas.Value.Find(item => item["Index"].Value == index);
        return r;
	}
	#endregion


    /// <summary>
    /// Returns null for an unknown job info index instead of throwing.
    /// </summary>
    public JSONNode GetJobEventDataByJobInfoIndex(string jobInfoIndex)
    {
        if (DicJobDataByJobIndex.ContainsKey(jobInfoIndex))
        {
            return DicJobDataByJobIndex[jobInfoIndex];
        }

        return null;
    }
    
    public JSONNode GetWorldJobEventDataByWorldJobInfoIndex(string worldJobInfoIndex)
    {
        if (DicWorldJobDataByWorldJobIndex.ContainsKey(worldJobInfoIndex))
        {
            return DicWorldJobDataByWorldJobIndex[worldJobInfoIndex];
        }

        return null;
    }


    #region Shop
    public void SaveBuyAt()
    {
        _boughtShopAt = DateTime.Now;
    }
    #endregion

    #region Alarm & HeroCollection
    public delegate void ChangePropertyHandler1(string key);
    public delegate void ChangePropertyHandler3(string key, int previousValue, int currentValue);
    public delegate void ChangePropertyHandler6(JSONNode jsonData);

    /// <summary>
    /// Collects heroes whose collected grade lies within [MinEvolveGradeForClient, MaxEvolveGrade]
    /// and whose UsedCount is below Count. The Contains check stops a hero from being listed twice
    /// when several of its grades qualify.
    /// </summary>
    public void UpdateAlarmOnList_FromHeroCollection()
    {
        HeroCollectionAlarmOnListList.Clear();

        foreach (var pair in MyAccountInfo.Instance.HeroCollectionDictionary.Value)
        {
            var newHero = pair.Value;
            string heroIndex = newHero["Index"].Value;
            var table = TableUtils.Tables.HeroInfo.Get(heroIndex);
            int grade = newHero["EvolveGrade"].AsInt;

            if ((table["MinEvolveGradeForClient"].AsInt <= grade) &&
                (grade <= table["MaxEvolveGrade"].AsInt) &&
                (newHero["UsedCount"].AsInt < newHero["Count"].AsInt) &&
                (!HeroCollectionAlarmOnListList.Contains(heroIndex)))
            {
                HeroCollectionAlarmOnListList.Add(heroIndex);
            }
        }
    }

    /// <summary>
    /// Only requires Count &gt; 0 and ignores UsedCount. Entries are added per hero index together
    /// with the qualifying grade.
    /// </summary>
    public void UpdateHaveOwnedMaxLevelHeroList_FromHeroCollection()
    {
        HaveOwnedMaxLevelHeroList.Clear();

        foreach (var pair in MyAccountInfo.Instance.HeroCollectionDictionary.Value)
        {
            var newHero = pair.Value;
            string heroIndex = newHero["Index"].Value;
            var table = TableUtils.Tables.HeroInfo.Get(heroIndex);
            int grade = newHero["EvolveGrade"].AsInt;

            if ((table["MinEvolveGradeForClient"].AsInt <= grade) &&
                (grade <= table["MaxEvolveGrade"].AsInt) &&
                (0 < newHero["Count"].AsInt))
            {
                HaveOwnedMaxLevelHeroList.Add(heroIndex, grade);
            }
        }
    }

    public bool IsAlarmOn_HaveOwnedMaxLevelHeroList_FromHeroCollection(string heroIndex, int evolveGrade)
    {
        // Both the hero key and the specific evolve grade must be recorded for the alarm to be on.
        if (HaveOwnedMaxLevelHeroList.ContainsKey(heroIndex) && HaveOwnedMaxLevelHeroList[heroIndex].Contains(evolveGrade))
        {
            return true;
        }
        return false;
    }

    #endregion

    #region Notification
    public void SetStoveMemberPushInfo(bool on)
    {
        // The flag is written before all notifications are refreshed. The matching getter falls
        // back to false when the key was never set.
        this.SetBool("StoveMemberPush", on);
        UTNotificationsManager.Instance.RefreshAllNotifications();
    }
    public void SetStoveMemberPushNightInfo(bool on)
    {
        this.SetBool("StoveMemberPushNight", on);
        UTNotificationsManager.Instance.RefreshAllNotifications();
    }
    public bool GetStoveMemberPushInfo()
    {
        return this.GetBool("StoveMemberPush", false);
    }
    public bool GetStoveMemberPushNightInfo()
    {
        return this.GetBool("StoveMemberPushNight", false);
    }
    #endregion
    #region CampaignStage

    /// <summary>
    /// Difficulties run in ascending order, and Math.Max never lowers a value, so each land ends at
    /// the highest difficulty whose playable range covers it. For example, if lands 0–2 are
    /// playable on difficulty 0 and lands 0–1 on difficulty 1, lands 0 and 1 end at 1 and land 2
    /// stays at 0.
    /// </summary>
    public void UpdateCurrentCampaignToPlayableLastCampaign()
    {
        for (int difficulty = 0; difficulty < (int)MyEnum.CampaignDifficulty.Count; ++difficulty)
        {
            string campaignName = Util.GetCampaignName((MyEnum.CampaignDifficulty)difficulty);

            int maxLandSlot = GetLastPlayableLandSlot((MyEnum.CampaignDifficulty)difficulty);

            for (int iLandSlot = 0; iLandSlot <= maxLandSlot; ++iLandSlot)
            {
                MyAccountInfo.Instance.CurrentCampaignDifficulty_ByLand[iLandSlot] = (MyEnum.CampaignDifficulty)Math.Max((int)CurrentCampaignDifficulty_ByLand[iLandSlot], difficulty);
            }
            for (int iLandSlot = 0; iLandSlot <= maxLandSlot; ++iLandSlot)
            {
                // Records the last playable act for every land up to this difficulty's last
                // playable slot, indexed by [land, difficulty].
                MyAccountInfo.Instance.CurrentActIndex_ByLandAndCampaignDifficulty[iLandSlot, difficulty] = GetLastPlayableActIndexOfLand((MyEnum.CampaignDifficulty)difficulty, iLandSlot);
            }
            MyAccountInfo.Instance.CurrentLandSlot = Math.Max(CurrentLandSlot, maxLandSlot);
        }
    }

    #endregion

    /// <summary>
    /// Replaces one shop's purchase map in place. It reuses the existing inner dictionary if there
    /// is one, otherwise it creates and registers a new one. Entries are keyed by product Index,
    /// and Dictionary.Add throws if that Index appears twice in the array.
    /// </summary>
    public void UpdateEventShop(JSONNode jData)
    {
        var shopIndex = jData["Index"].Value;
        var purchases = jData["ProductPurchases"].AsArray;

        Dictionary<string, JSONNode> dic = null;
        if (AllEventShopPurchases.Value.ContainsKey(shopIndex))
        {
            dic = AllEventShopPurchases.Value[shopIndex];
            dic.Clear();
        }
        else
        {
            dic = new Dictionary<string, JSONNode>();
            AllEventShopPurchases.Value.Add(shopIndex, dic);
        }
        dic.Clear();

        for (var i = 0; i < purchases.Count; ++i)
        {
            var item = purchases[i];
            dic.Add(item["Index"].Value, item);
        }
        // The property still holds the same outer dictionary reference, so an ordinary assignment
        // would not notify subscribers. SetValueAndForceNotify pushes the change anyway.
        AllEventShopPurchases.SetValueAndForceNotify(AllEventShopPurchases.Value);
    }

    /// <summary>
    /// Starts one event shop request for each currently active EventShop time event, using the shop
    /// index from its CustomParams. onCompleted runs only after WhenAll has combined every request.
    /// </summary>
    public void GetAllEventShop(Action onCompleted)
    {
        List<TimeEventState> TimeEventShops = GetTimeEventsBy(MyEnum.TimeEventWhat.EventShop, true);
        var requests = new List<IObservable<Unit>>();
        for (var i = 0; i < TimeEventShops.Count;++i)
        {
            var timeEvent = TimeEventShops[i];
            var eventShopIndex = timeEvent.TimeEventData["CustomParams"]["EventShopIndex"].Value;
            requests.Add(MonoBehaviourSingleton<HTTPNetworkManager>.Instance.GetEventShop_AsObservable(eventShopIndex).AsUnitObservable());
        }
        Observable.WhenAll(requests).Subscribe(_ =>
        {
            if (onCompleted != null)
                onCompleted();
        });
    }

    /// <summary>
    /// Sums the Star values of this campaign's clears whose Act equals act. For example, two act-2
    /// entries with 3 and 2 stars give 5. An unknown campaign name gives 0.
    /// </summary>
    public int GetCampaignStartCount(string campaignName, int act)
    {
        int startCount = 0;
        if (CampaignStepClears.Value.ContainsKey(campaignName))
        {
            for (int i = 0; i < CampaignStepClears.Value[campaignName].Count; i++)
            {
                if (CampaignStepClears.Value[campaignName][i]["Act"].AsInt == act)
                {
                    startCount += CampaignStepClears.Value[campaignName][i]["Star"].AsInt;
                }
            }
        }
        return startCount;
    }

    /// <summary>
    /// Returns null for a slot that has never been set.
    /// </summary>
    public string GetChatMacro(int slot)
    {
        if (MyAccountInfo.Instance.ChatMacro.ContainsKey(slot))
        {
            return MyAccountInfo.Instance.ChatMacro[slot];
        }

        return null;
    }

    public void ResetChatMacro(JSONNode value)
    {
        // Clearing first ensures that slots missing from the new array do not survive from an
        // earlier set.
        ChatMacro.Clear();

        foreach (JSONNode node in value.AsArray)
        {
            SetChatMacro(node["Slot"].AsInt, node["Msg"].Value);
        }
    }

    public void SetChatMacro(int slot, string message)
    {
        MyAccountInfo.Instance.ChatMacro[slot] = message;
    }

    #region Notice
    public void ResetPopupNoticeInfo(JSONNode value)
    {
        PopupNoticeInfos = value.Childs.ToList();
    }

    public void AddPopupNoticeInfo(JSONNode value)
    {
        PopupNoticeInfos.Add(value);
    }

    public void RemovePopupNoticeInfo(string id)
    {
        // Builds a new list that drops every notice with this Id, not just the first.
        PopupNoticeInfos = PopupNoticeInfos.Where(j => j["Id"].Value != id).ToList();
    }

    /// <summary>
    /// Saves the ids of read notices as one comma-joined string. If 7 ids are stored when a new id
    /// is read, the first two are removed, leaving 5, and the new id is appended, giving 6. An id
    /// already present changes nothing.
    /// </summary>
    public void OnReadPopupNotice(string id)
    {
        List<string> ids = GetLastPopupNoticeIds();
        if (!ids.Contains(id))
        {
            int MaxRecCount = 5;
            if (ids.Count > MaxRecCount)
            {
                ids.RemoveRange(0, ids.Count - MaxRecCount);
            }
            ids.Add(id);

            this.SetString("LastPopupNoticeIds", string.Join(",", ids.ToArray()));
        }
    }

    /// <summary>
    /// 현재 띄워져야 하는 유효한 팝업 하나를 return. 없는 경우 null.
    /// </summary>
    public JSONNode GetCurrentPopupNoticeInfo()
    {
        JSONNode info = null;
        foreach (JSONNode each in PopupNoticeInfos)
        {
            // Notices outside their BeginAt–EndAt window are skipped. Among the rest, the one with
            // the least time left before EndAt wins, and on a tie the earlier notice is kept. The
            // current pick's EndAt is parsed again for each comparison.
            CMDateTime op = CMDateTime.ParseFromUTC(each["BeginAt"].Value);
            CMDateTime ed = CMDateTime.ParseFromUTC(each["EndAt"].Value);
            if (!CMDateTime.IsBetweenNow(op, ed))
            {
                continue;
            }

            if (info == null)
            {
                info = each;
            }
            else if (ed.GetLeftTimeSpan(true) < CMDateTime.GetLeftTimeSpan_FromUTC(info["EndAt"].Value, true))
            {
                info = each;
            }
        }

        return info;
    }

    /// <summary>
    /// 전에 확인해서 표기된 팝업의 Id 리스트 get.
    /// </summary>
    public List<string> GetLastPopupNoticeIds()
    {
        // A missing or empty setting gives an empty list, so Contains checks on it simply fail.
        string ids = MyAccountInfo.Instance.GetString("LastPopupNoticeIds", null);
        List<string> lastLoadedNoticeInfo;
        if (string.IsNullOrEmpty(ids))
        {
            lastLoadedNoticeInfo = new List<string>();
        }
        else
        {
            lastLoadedNoticeInfo = ids.Split(',').ToList();
        }

        return lastLoadedNoticeInfo;
    }

    /// <summary>
    /// 현재 팝업이 강제로 다시 띄워져야 하는 경우의 팝업 하나를 return. 없는 경우 null.
    /// </summary>
    public JSONNode GetForceShowCurrentPopupNoticeInfo()
    {
        JSONNode curPopupInfo = GetCurrentPopupNoticeInfo();
        // Only a ForcePopup notice whose id is not yet saved is returned. Once OnReadPopupNotice
        // records that id, this returns null for it.
        if (curPopupInfo != null && curPopupInfo["ForcePopup"].AsBool)
        {
            List<string> lastLoadedNoticeInfo = GetLastPopupNoticeIds();
            if (!lastLoadedNoticeInfo.Contains(curPopupInfo["Id"].Value))
            {
                return curPopupInfo;
            }
        }

        return null;
    }
    #endregion

    public IObservable<JSONNode> ParcelList_AsObservable()
    {
        // TakeUntilDisable and TakeUntilDestroy end the stream when this component is disabled or
        // destroyed. Do stores the whole parcel array and sets IsParcelExist only when at least
        // one parcel still has positive time left before ExpireAt. Errors are handed to
        // ProcessRequestError.
        return MonoBehaviourSingleton<HTTPNetworkManager>.Instance.Request("/parcel/list", HTTPMethods.Get).TakeUntilDisable(this).TakeUntilDestroy(this).Do(data =>
        {
            Parcels.Value = data.AsArray;

            List<JSONNode> newParcelList = Parcels.Value.GetAsList().Where(parcel => Util.GetMailBoxLeftTimeSpan(parcel["ExpireAt"].Value).TotalSeconds > 0).ToList();
            IsParcelExist.Value = newParcelList.Count > 0;
        }, MonoBehaviourSingleton<HTTPNetworkManager>.Instance.ProcessRequestError);
    }
}
