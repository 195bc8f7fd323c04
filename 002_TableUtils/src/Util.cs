using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using BestHTTP;
using SimpleJSON;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using MyEnum;

public static class Util
{
    #region 문자열

    public static string FormatTranslationString(string key, params object[] args)
    {
        var translation = TableUtils.Tables.TranslationString;
        var format = translation.ContainsKey(key) ? translation.Get(key) : key;
        if (args == null || args.Length == 0)
            return format;
        try
        {
            return string.Format(format, args);
        }
        catch (FormatException)
        {
            return format;
        }
    }

    public static string FormatStringInfo(string key, params object[] args)
    {
        return FormatTranslationString(key, args);
    }

    // "{Key}" 또는 "Key"
    public static string GetTs(string key)
    {
        return FormatTranslationString(key.TrimStart('{').TrimEnd('}'));
    }

    public static string toGN(this int value)
    {
        return value.ToString("N0");
    }

    public static string toGN(long value)
    {
        return value.ToString("N0");
    }

    public static string toGN(string value)
    {
        long number;
        return long.TryParse(value, out number) ? toGN(number) : value;
    }

    public static string intToIntString_Sign(int value)
    {
        return value.ToString("+#,0;-#,0;0");
    }

    public static string doubleToDoubleString_Sign(double value)
    {
        return value.ToString("+0.#;-0.#;0");
    }

    public static string doubleUnderZeroToDoubleString_Percent(double value)
    {
        return (value * 100).ToString("0.#") + "%";
    }

    public static string doubleUnderZeroToDoubleString_Sign_Percent(double value)
    {
        return (value * 100).ToString("+0.#;-0.#;0") + "%";
    }

    public static string toEmptyStringOrFormatString(int value, Func<int, string> format)
    {
        return value == 0 ? string.Empty : format(value);
    }

    public static string toEmptyStringOrFormatString(double value, Func<double, string> format)
    {
        return Math.Abs(value) < 0.0001 ? string.Empty : format(value);
    }

    public static string WrapColorTag(string color, string text)
    {
        return string.Format("<color={0}{1}>{2}</color>", color.StartsWith("#") ? string.Empty : "#", color, text);
    }

    // "#RRGGBB" 또는 "#RRGGBBAA"
    public static Color HtmlStringRGBToColor(string htmlString)
    {
        var hex = htmlString.TrimStart('#');
        Func<int, float> channel = i => i * 2 + 2 <= hex.Length ? Convert.ToInt32(hex.Substring(i * 2, 2), 16) / 255f : 1f;
        return new Color(channel(0), channel(1), channel(2), channel(3));
    }

    public static string DecodeDescription(JSONNode info, string key, int level)
    {
        var description = CustomText.translateText(info[key].Value);
        return description.Replace("{Level}", level.ToString());
    }

    public static string GetPlayTimeToFormatString(string seconds)
    {
        var playTime = TimeSpan.FromSeconds(double.Parse(string.IsNullOrEmpty(seconds) ? "0" : seconds));
        return string.Format("{0:00}:{1:00}.{2:00}", (int)playTime.TotalMinutes, playTime.Seconds, playTime.Milliseconds / 10);
    }

    public static string getRollingNoticeMsg(string nickname, string msg)
    {
        return string.IsNullOrEmpty(nickname) ? msg : string.Format("[{0}] {1}", nickname, msg);
    }

    public static void SetRankText(int rank, CustomText rank1Text, CustomText rank2Text, CustomText rank3Text, CustomText rankDefaultText)
    {
        rank1Text.SetActive(rank == 1);
        rank2Text.SetActive(rank == 2);
        rank3Text.SetActive(rank == 3);
        rankDefaultText.SetActive(rank < 1 || rank > 3);
        rankDefaultText.text = rank < 1 ? "-" : rank.ToString();
    }

    public static void SetInputFieldText(InputField inputField, string text)
    {
        inputField.text = text;
        inputField.ActivateInputField();
    }

    #endregion

    #region 일반

    public static T ToEnum<T>(string value)
    {
        return (T)Enum.Parse(typeof(T), value);
    }

    public static List<T> GetEnumList<T>()
    {
        return Enum.GetValues(typeof(T)).Cast<T>().ToList();
    }

    public static float SafeDivision(float numerator, float denominator)
    {
        return denominator == 0 ? 0 : numerator / denominator;
    }

    public static ReactiveProperty<T>[] CreateReactivePropertyArray<T>(T value, int count)
    {
        return Enumerable.Range(0, count).Select(_ => new ReactiveProperty<T>(value)).ToArray();
    }

    public static void DelayAction(float delay, Action action)
    {
        Observable.Timer(TimeSpan.FromSeconds(delay)).Subscribe(_ => action());
    }

    public static IEnumerator WaitForRealSeconds(float seconds)
    {
        var end = Time.realtimeSinceStartup + seconds;
        while (Time.realtimeSinceStartup < end)
            yield return null;
    }

    public static void ApplicationQuit()
    {
        Application.Quit();
    }

    public static bool IsFirstPatchEnded()
    {
        return PlayerPrefs.HasKey("PatchEnded");
    }

    public static bool IsMyTeam(ALLIANCE_TYPE alliance)
    {
        return alliance != ALLIANCE_TYPE.ENEMY;
    }

    public static bool ChangeAccountType(int accountType)
    {
        return MyAuthInfo.SetAccountType((AccountType)accountType);
    }

    #endregion

    #region UI

    public static void SetUIAlphaRecursively(GameObject go, float alpha, float duration)
    {
        foreach (var graphic in go.GetComponentsInChildren<Graphic>(true))
        {
            var target = graphic;
            if (duration <= 0)
            {
                target.SetAlpha(alpha);
                continue;
            }

            var startAlpha = target.color.a;
            var elapsed = 0f;
            Observable.EveryUpdate()
                .TakeUntil(Observable.Timer(TimeSpan.FromSeconds(duration)))
                .DoOnCompleted(() => target.SetAlpha(alpha))
                .Subscribe(_ => target.SetAlpha(Mathf.Lerp(startAlpha, alpha, (elapsed += Time.unscaledDeltaTime) / duration)))
                .AddTo(target);
        }
    }

    public static void FadeOut(GameObject go, float delay)
    {
        const float fadeDuration = 0.5f;
        SetUIAlphaRecursively(go, 1, 0);
        Observable.Timer(TimeSpan.FromSeconds(delay))
            .Do(_ => SetUIAlphaRecursively(go, 0, fadeDuration))
            .Delay(TimeSpan.FromSeconds(fadeDuration))
            .Subscribe(_ => go.SetActive(false))
            .AddTo(go);
    }

    public static GameObject InstantiateAttachResizeToParent(Transform parent, GameObject prefab, bool worldPositionStays = false)
    {
        var go = UnityEngine.Object.Instantiate(prefab, parent, worldPositionStays);
        go.transform.localPosition = Vector3.zero;
        go.transform.localScale = Vector3.one;
        var rectTransform = go.GetComponent<RectTransform>();
        if (rectTransform != null)
        {
            rectTransform.anchorMin = Vector2.zero;
            rectTransform.anchorMax = Vector2.one;
            rectTransform.offsetMin = Vector2.zero;
            rectTransform.offsetMax = Vector2.zero;
        }
        go.SetActive(true);
        return go;
    }

    public static void ResetPreferredHeight_OfScrollView(ScrollRect scrollView, RectTransform content)
    {
        scrollView.content.SetHeight(content.GetHeight());
        scrollView.verticalNormalizedPosition = 1;
    }

    #endregion

    #region 보상

    public static JSONNode GetAsRewardJson(string type, string index, int count)
    {
        var reward = new JSONClass();
        reward["Type"] = type;
        reward["Index"] = index;
        reward["Count"].AsInt = count;
        return reward;
    }

    private static string RewardKey(JSONNode reward)
    {
        return reward["Type"].Value + "^" + reward["Index"].Value;
    }

    // 같은 Type, Index의 보상을 합친다. MinCount가 있는 보상(범위 보상)은 MinCount~Count로 합친다.
    public static List<TableUtils.Reward> GetAllDistinctRewards(JSONArray rewards)
    {
        return rewards.Childs
            .GroupBy(RewardKey)
            .Select(group => new TableUtils.Reward(group.First()["Type"].Value, group.First()["Index"].Value, group.Sum(reward => reward["Count"].AsInt))
            {
                MinCount = group.Sum(reward => string.IsNullOrEmpty(reward["MinCount"].Value) ? reward["Count"].AsInt : reward["MinCount"].AsInt)
            })
            .ToList();
    }

    // data[key]의 보상 목록, 없으면 data["Rewards"] 중 Type이 key인 보상
    public static List<JSONNode> CollectReward(JSONNode data, string key)
    {
        if (data[key] is JSONArray)
            return GetAllDistinctRewards(data[key].AsArray).Select(reward => reward.ToRewardJson()).ToList();
        return data["Rewards"].Childs.Where(reward => reward["Type"].Value == key).ToList();
    }

    public static int GetCurrencyTypeReward(IEnumerable<JSONNode> rewards, string currencyType)
    {
        return rewards.Where(reward => reward["Type"].Value == currencyType).Sum(reward => reward["Count"].AsInt);
    }

    public static int GetCurrencyTypeReward(JSONNode rewards, string currencyType)
    {
        return GetCurrencyTypeReward(rewards.Childs, currencyType);
    }

    public static void SubtractBonusRewards(List<JSONNode> rewards, List<JSONNode> bonusRewards)
    {
        foreach (var bonusReward in bonusRewards)
        {
            var reward = rewards.FirstOrDefault(item => RewardKey(item) == RewardKey(bonusReward));
            if (reward == null)
                continue;
            reward["Count"].AsInt -= bonusReward["Count"].AsInt;
            if (reward["Count"].AsInt <= 0)
                rewards.Remove(reward);
        }
    }

    public static string GetPurchaseKey(string groupIndex, string productIndex)
    {
        return groupIndex + "_" + productIndex;
    }

    #endregion

    #region 이벤트, 알림

    public static TimeEventState GetTimeEventState(JSONNode timeEventData)
    {
        var state = new TimeEventState { TimeEventData = timeEventData, TimeEventStateType = TimeEventStateType.None };
        if (timeEventData == null)
            return state;

        var timeLimitParams = timeEventData["TimeLimitParams"];
        if (string.IsNullOrEmpty(timeLimitParams["EndAt"].Value))
        {
            state.TimeEventStateType = TimeEventStateType.AlwaysActive;
            return state;
        }

        var startAt = CMDateTime.ParseFromUTC(timeLimitParams["StartAt"].Value);
        var endAt = CMDateTime.ParseFromUTC(timeLimitParams["EndAt"].Value);
        if (CMDateTime.IsBetweenNow(startAt, endAt))
        {
            state.TimeEventStateType = TimeEventStateType.TimeLimitedActive;
            state.LeftTime = endAt.GetLeftTimeSpan();
        }
        return state;
    }

    public static bool IsTimeEventActive(TimeEventState timeEventState)
    {
        return timeEventState.TimeEventStateType == TimeEventStateType.AlwaysActive || timeEventState.TimeEventStateType == TimeEventStateType.TimeLimitedActive;
    }

    public static bool CheckNoticeCondition(NoticeConditionType noticeConditionType)
    {
        var account = MonoBehaviourSingleton<MyAccountInfo>.Instance;
        switch (noticeConditionType)
        {
            case NoticeConditionType.TimeReward:
                var current = TableUtils.Tables.TimeRewardInfo.GetCurrentNextInfo()[0];
                return current != null && TableUtils.Tables.TimeRewardInfo.IsReceiveableReward(current);
            case NoticeConditionType.CombinationSystemReady:
                return GetEnumList<CombinationSystemTabType>().Any(IsCombinationSystemReady);
            case NoticeConditionType.ChallengeQuest:
                return account.ChallengeQuestDatas.QuestPacks.Values.Any(pack => pack.IsAnyRewardEnabled || pack.IsChapterRewardEnabled);
            case NoticeConditionType.HeroCollectionRewardReady:
                return account.HeroCollectionAlarmOnListList.Count > 0;
            case NoticeConditionType.HeroCollectionSetRewardReady:
                return account.AllHeroCollectionSetStatus.ContainsValue(HeroCollectionSetStatus.CanReceiveReward);
            case NoticeConditionType.HeroCollectionNewHeroNoticed:
                return account.NewHeroNoticed.Value;
            case NoticeConditionType.RegisterStoveMember:
                return MyAuthInfo.AccountType == AccountType.StoveGuest;
            case NoticeConditionType.UserLevelRewardReady:
                return account.UsedLevel.Value < account.Level.Value;   // levels reached whose rewards are not received yet
        }
        return false;
    }

    public static bool CheckMissionEventRewardEnabled(string missionEventIndex)
    {
        JSONNode missionEventData;
        if (!MonoBehaviourSingleton<MyAccountInfo>.Instance.MissionEventDatas.Value.TryGetValue(missionEventIndex, out missionEventData) || missionEventData == null)
            return false;
        // "{Index}Count" 진행 건수 중 아직 "{Index}UsedCount"로 보상 받지 않은 건수가 남은 미션
        return missionEventData.Keys.Where(key => key.EndsWith("Count") && !key.EndsWith("UsedCount"))
            .Any(key => missionEventData[key].AsInt > missionEventData[key.Substring(0, key.Length - 5) + "UsedCount"].AsInt);
    }

    public static bool IsNeed_GetHero_PublicChat(GetAnnounceType getAnnounceType, HeroRarityType heroRarityType, int evolveGrade)
    {
        return heroRarityType >= HeroRarityType.Legend;
    }

    public static bool IsNeed_GetEquipment_PublicChat(GetAnnounceType getAnnounceType, EquipmentRarityType equipmentRarityType, int evolveGrade)
    {
        return equipmentRarityType >= EquipmentRarityType.Mythic;
    }

    public static bool IsNeedToDisplayChat(PublicChatType publicChatType)
    {
        return MonoBehaviourSingleton<MyAccountInfo>.Instance.GetBool("Option_DisplayChat_" + publicChatType, true);
    }

    #endregion

    #region 퀘스트

    private static JSONNode GetQuestTable(QuestType questType)
    {
        return JSONManager.GetSJObject(questType + "QuestInfo");
    }

    private static IEnumerable<JSONNode> GetQuestInfos(QuestType questType)
    {
        var questInfo = MonoBehaviourSingleton<MyAccountInfo>.Instance.QuestInfo.Value;
        return questInfo.ContainsKey(questType.ToString()) ? questInfo[questType.ToString()].Childs : Enumerable.Empty<JSONNode>();
    }

    private static JSONNode GetQuestProgressInfo(QuestType questType)
    {
        return MonoBehaviourSingleton<MyAccountInfo>.Instance.QuestProgressInfo.Value[questType.ToString()];
    }

    public static bool CanReceiveQuestReward(JSONNode questInfo, JSONNode questCsvInfos)
    {
        return !questInfo["Rewarded"].AsBool && questInfo["CurrentCount"].AsInt >= questCsvInfos[questInfo["Index"].Value]["Count"].AsInt;
    }

    public static bool CanReceiveQuestReward(QuestType questType)
    {
        var questTable = GetQuestTable(questType);
        var leftTime = GetNewbieQuestLeftTime(questType);
        return GetQuestInfos(questType).Any(questInfo => CanReceiveQuestReward(questInfo, questTable)
            && !IsNewbieQuestLock(questType, leftTime, questTable[questInfo["Index"].Value]["Day"].AsInt));
    }

    public static bool CanReceiveQuestProgressReward(QuestType questType)
    {
        var lastDay = GetNewbieQuestLastDay(questType);
        if (Enumerable.Range(1, lastDay).Any(day => CanReceiveNewbieQuestProgressRewardByDay(questType, day)))
            return true;
        var questProgressInfo = GetQuestProgressInfo(questType);
        return lastDay > 0 && questProgressInfo["RewardedDays"].Count >= lastDay && !questProgressInfo["CompleteRewarded"].AsBool;
    }

    public static int GetNewbieQuestLastDay(QuestType questType)
    {
        var dayRewardInfos = JSONManager.GetSJObject(questType + "QuestDayRewardInfo").Childs.ToList();
        return dayRewardInfos.Count == 0 ? 0 : dayRewardInfos.Max(info => info["Day"].AsInt);
    }

    // 초보자 퀘스트 기간(QuestProgressInfo의 EndAt)까지 남은 시간
    public static TimeSpan GetNewbieQuestLeftTime(QuestType questType)
    {
        var endAt = GetQuestProgressInfo(questType)["EndAt"].Value;
        return string.IsNullOrEmpty(endAt) ? TimeSpan.Zero : CMDateTime.GetLeftTimeSpan_FromUTC(endAt);
    }

    // 시작일부터 하루씩 열린다.
    public static bool IsNewbieQuestLock(QuestType questType, TimeSpan leftTime, int day)
    {
        var openedDay = GetNewbieQuestLastDay(questType) - (int)Math.Ceiling(leftTime.TotalDays) + 1;
        return leftTime > TimeSpan.Zero && day > openedDay;
    }

    private static List<JSONNode> GetNewbieQuestInfosByDay(QuestType questType, int day)
    {
        return GetQuestInfos(questType).Where(questInfo => questInfo["Day"].AsInt == day).ToList();
    }

    public static bool CanReceiveNewbieQuestRewardByDay(QuestType questType, int day)
    {
        var questTable = GetQuestTable(questType);
        return !IsNewbieQuestLock(questType, GetNewbieQuestLeftTime(questType), day)
            && GetNewbieQuestInfosByDay(questType, day).Any(questInfo => CanReceiveQuestReward(questInfo, questTable));
    }

    private static bool IsNewbieQuestDayRewarded(QuestType questType, int day)
    {
        return GetQuestProgressInfo(questType)["RewardedDays"].Childs.Any(rewardedDay => rewardedDay.AsInt == day);
    }

    public static bool CanReceiveNewbieQuestProgressRewardByDay(QuestType questType, int day)
    {
        var questInfos = GetNewbieQuestInfosByDay(questType, day);
        return questInfos.Count > 0 && questInfos.All(questInfo => questInfo["Rewarded"].AsBool) && !IsNewbieQuestDayRewarded(questType, day);
    }

    public static bool IsAllNewbieQuestRewarded(QuestType questType, int day)
    {
        return GetNewbieQuestInfosByDay(questType, day).All(questInfo => questInfo["Rewarded"].AsBool) && IsNewbieQuestDayRewarded(questType, day);
    }

    // 현재 챕터에서 보상 받지 않은 첫 퀘스트의 순번(1~7, 모두 받았으면 8)과 그 진행 건수
    public static int GetLastSpecialQuestSequence(ref int currentCount)
    {
        var chapter = GetQuestProgressInfo(QuestType.Special)["CurrentChapter"].AsInt;
        var questInfos = GetQuestInfos(QuestType.Special).ToList();
        var sequence = 1;
        for (; sequence <= 7; ++sequence)
        {
            var questIndex = string.Format("{0}_{1}", chapter, sequence);
            var questInfo = questInfos.FirstOrDefault(info => info["Index"].Value == questIndex);
            if (questInfo == null || !questInfo["Rewarded"].AsBool)
            {
                currentCount = questInfo == null ? 0 : questInfo["CurrentCount"].AsInt;
                break;
            }
        }
        return sequence;
    }

    #endregion

    #region 캠페인

    // 계정의 캠페인 클리어 기록 이름 (NormalCampaign, HardCampaign)
    public static string GetCampaignName(MyEnum.CampaignDifficulty difficulty)
    {
        return difficulty + "Campaign";
    }

    // CampaignInfo 표의 키 (Normal_1, Hard_2)
    public static string GetCampaignIndex(MyEnum.CampaignDifficulty difficulty, int act)
    {
        return difficulty + "_" + act;
    }

    #endregion

    #region 잡 이벤트

    private static bool IsCompletedJob(JSONNode jobInfo, JSONNode jobData)
    {
        var usedCount = jobData == null ? 0 : jobData["UsedCount"].AsInt;
        var maxCount = jobInfo["LoopCount"].AsInt > 0 ? jobInfo["MaxCount"].AsInt : jobInfo["Counts"].Childs.Select(count => count.AsInt).DefaultIfEmpty(0).Max();
        return maxCount > 0 && usedCount >= maxCount;
    }

    private static bool IsJobRewardEnabled(JSONNode jobInfo, JSONNode jobData)
    {
        if (jobData == null || IsCompletedJob(jobInfo, jobData))
            return false;
        var count = jobData["Count"].AsInt;
        var usedCount = jobData["UsedCount"].AsInt;
        if (jobInfo["LoopCount"].AsInt > 0)
            return count - usedCount >= jobInfo["LoopCount"].AsInt;
        var nextCount = jobInfo["Counts"].Childs.Select(c => c.AsInt).FirstOrDefault(c => c > usedCount);
        return nextCount > 0 && count >= nextCount;
    }

    public static bool IsRewardedJob(string jobIndex)
    {
        return IsCompletedJob(TableUtils.Tables.JobInfo.Get(jobIndex), MonoBehaviourSingleton<MyAccountInfo>.Instance.GetJobEventDataByJobInfoIndex(jobIndex));
    }

    public static bool CheckJobRewardEnabled(string jobIndex)
    {
        return IsJobRewardEnabled(TableUtils.Tables.JobInfo.Get(jobIndex), MonoBehaviourSingleton<MyAccountInfo>.Instance.GetJobEventDataByJobInfoIndex(jobIndex));
    }

    public static int GetCompletedJobCount_ofJobEvent(string jobEventIndex)
    {
        return TableUtils.Tables.JobInfo.GetByJobEventIndex(jobEventIndex).Count(jobInfo => IsRewardedJob(jobInfo["Index"].Value));
    }

    public static void GetTotalRewardedJobUnitCount_ofJobEvent(string jobEventIndex, out int currentCount, out int requestCount)
    {
        currentCount = GetCompletedJobCount_ofJobEvent(jobEventIndex);
        requestCount = TableUtils.Tables.JobInfo.GetByJobEventIndex(jobEventIndex).Count;
    }

    public static bool CheckJobEventRewardEnabled(string jobEventIndex)
    {
        var jobInfos = TableUtils.Tables.JobInfo.GetByJobEventIndex(jobEventIndex);
        if (jobInfos.Any(jobInfo => CheckJobRewardEnabled(jobInfo["Index"].Value)))
            return true;
        JSONNode jobEventData;
        MonoBehaviourSingleton<MyAccountInfo>.Instance.JobEventDatas.Value.TryGetValue(jobEventIndex, out jobEventData);
        return jobEventData != null && !jobEventData["CompleteRewarded"].AsBool && jobInfos.Count > 0 && GetCompletedJobCount_ofJobEvent(jobEventIndex) >= jobInfos.Count;
    }

    public static bool IsRewardedWorldJob(string worldJobIndex)
    {
        return IsCompletedJob(TableUtils.Tables.WorldJobInfo.Get(worldJobIndex), MonoBehaviourSingleton<MyAccountInfo>.Instance.GetWorldJobEventDataByWorldJobInfoIndex(worldJobIndex));
    }

    public static bool CheckWorldJobRewardEnabled(string worldJobIndex)
    {
        return IsJobRewardEnabled(TableUtils.Tables.WorldJobInfo.Get(worldJobIndex), MonoBehaviourSingleton<MyAccountInfo>.Instance.GetWorldJobEventDataByWorldJobInfoIndex(worldJobIndex));
    }

    public static int GetCompletedWorldJobCount_ofWorldJobEvent(string worldJobEventIndex)
    {
        return TableUtils.Tables.WorldJobInfo.GetByWorldJobEventIndex(worldJobEventIndex).Count(jobInfo => IsRewardedWorldJob(jobInfo["Index"].Value));
    }

    public static bool CheckWorldJobEventRewardEnabled(string worldJobEventIndex)
    {
        return TableUtils.Tables.WorldJobInfo.GetByWorldJobEventIndex(worldJobEventIndex).Any(jobInfo => CheckWorldJobRewardEnabled(jobInfo["Index"].Value));
    }

    #endregion

    #region 영웅, 장비

    public static string GetSkillDirectionIndex_BySkillAndCostume(string skillIndex, string costumeIndex)
    {
        var costumeSkillIndex = skillIndex + "_" + costumeIndex;
        return !string.IsNullOrEmpty(costumeIndex) && TableUtils.Tables.SkillDirectionInfo.Containskey(costumeSkillIndex) ? costumeSkillIndex : skillIndex;
    }

    public static string GetBuffDirectionIndex_ByBuffAndCostume(string buffIndex, string costumeIndex)
    {
        var costumeBuffIndex = buffIndex + "_" + costumeIndex;
        return !string.IsNullOrEmpty(costumeIndex) && TableUtils.Tables.BuffDirectionInfo.Containskey(costumeBuffIndex) ? costumeBuffIndex : buffIndex;
    }

    public static bool IsHeroMaterialTypeTranscendence(HeroMaterialType heroMaterialType)
    {
        return heroMaterialType != HeroMaterialType.None && heroMaterialType != HeroMaterialType.SkillReinforce;
    }

    public static bool CanReceiveMaxTranscendenceGradeReward(HeroData heroData)
    {
        var rarity = heroData.HeroRarityType.ToString();
        var maxGrade = TableUtils.Tables.HeroTranscendenceInfo.GetTable().Childs
            .Where(info => info["Rarity"].Value == rarity).Select(info => info["TranscendenceGrade"].AsInt).DefaultIfEmpty(0).Max();
        return TableUtils.Tables.HeroConfigInfo.ExistMaxHeroTranscendenceGradeRewardsByRarity(heroData.HeroRarityType)
            && maxGrade > 0 && heroData.TranscendenceGrade.Value >= maxGrade;
    }

    public static EquipmentSlot GetEquipmentSlotType(int equipmentSlot)
    {
        return (EquipmentSlot)equipmentSlot;
    }

    public static bool IsEquipmentTranscendencable(EquipmentRarityType rarity, EquipmentSlot equipmentSlot)
    {
        return rarity == EquipmentRarityType.Mythic;
    }

    // 초월 등급별 최대 레벨 (EquipmentTranscendenceInfo의 MaxLevel)
    public static int GetMaxEquipmentLevel(string transcendenceGrade, string rarity, EquipmentSlot equipmentSlot)
    {
        var info = TableUtils.Tables.EquipmentTranscendenceInfo.GetTable().Childs.FirstOrDefault(row =>
            row["TranscendenceGrade"].AsInt == int.Parse(string.IsNullOrEmpty(transcendenceGrade) ? "0" : transcendenceGrade)
            && (string.IsNullOrEmpty(row["Rarity"].Value) || row["Rarity"].Value == rarity));
        return info != null && info.ContainsKey("MaxLevel") ? info["MaxLevel"].AsInt : TableUtils.Tables.UserConfigInfo.GetInt("EquipmentMaxLevel");
    }

    public static bool IsMaxEquipmentLevel(int level, string transcendenceGrade, string rarity, EquipmentSlot equipmentSlot)
    {
        return level >= GetMaxEquipmentLevel(transcendenceGrade, rarity, equipmentSlot);
    }

    public static string GetEquipmentSealStatValueString(string sealType, float statValue, bool showSealFrame = false, bool changeColorByMaxValue = false,
        bool isOverMaxValue = false, bool showStatName = false, bool showSignSymbol = false)
    {
        var sealTypeInfo = TableUtils.Tables.EquipmentSealTypeInfo.Get(sealType);
        var text = Math.Round(statValue * 100f, 1) + "%";
        if (showSignSymbol && statValue > 0)
            text = "+" + text;
        if (showStatName)
            text = FormatTranslationString(sealTypeInfo["StatType"].Value + "Name") + " " + text;
        if (changeColorByMaxValue)
            text = WrapColorTag(isOverMaxValue || statValue >= sealTypeInfo["MaxStatValue"].AsFloat ? "FFD200" : ConstVar.POSITIVE_TEXT_COLOR_HTML, text);
        return showSealFrame ? "[" + text + "]" : text;
    }

    public static bool IsCombinationSystemReady(JSONNode combinationSystemInfo)
    {
        var account = MonoBehaviourSingleton<MyAccountInfo>.Instance;
        return combinationSystemInfo["PropertiesForCombination"].Childs.All(property =>
        {
            var index = property["Index"].Value;
            var count = property["Count"].AsInt;
            switch (property["Type"].Value)
            {
                case "Shard": return account.GetShardCount(index) >= count;
                case "Piece": return account.GetPieceCount(index) >= count;
                default: return false;
            }
        });
    }

    public static bool IsCombinationSystemReady(CombinationSystemTabType combinationSystemTabType)
    {
        return TableUtils.Tables.CombinationSystemInfo.GetTable().Childs
            .Where(info => info["TabType"].Value == combinationSystemTabType.ToString())
            .Any(IsCombinationSystemReady);
    }

    public static void ExpandEquipmentInventorySlotCount(Action onComplete)
    {
        var cost = TableUtils.Tables.MagicGemCostInfo.GetCost(TableUtils.Tables.UserConfigInfo.GetStr("EquipmentInventoryExpandMagicGemCost"));
        var account = MonoBehaviourSingleton<MyAccountInfo>.Instance;
        if (account.EquipmentInventorySlotCount.Value >= TableUtils.Tables.UserConfigInfo.GetInt("MaxEquipmentInventorySlotCount"))
        {
            MonoBehaviourSingleton<DialogManager>.Instance.CreateMessage("AlreadyMaxEquipmentInventorySlotCount");
            return;
        }

        DialogManager.CreateCostConfirmPopup("{EquipmentInventoryExpand}", FormatTranslationString("EquipmentInventoryExpandConfirmMessage", account.EquipmentInventorySlotCount.Value), cost, CostType.MagicGem, () =>
        {
            MonoBehaviourSingleton<HTTPNetworkManager>.Instance.Request("/user/equipment/inventory/expand", HTTPMethods.Post)
                .Subscribe(data =>
                {
                    account.EquipmentInventorySlotCount.Value = data["EquipmentInventorySlotCount"].AsInt;
                    if (onComplete != null)
                        onComplete();
                }, MonoBehaviourSingleton<HTTPNetworkManager>.Instance.ProcessRequestError);
        }, null);
    }

    #endregion

    #region 기타 시스템

    public static TimeSpan GetMailBoxLeftTimeSpan(string expireAt)
    {
        return CMDateTime.GetLeftTimeSpan_FromUTC(expireAt, false);
    }

    // 쉬고 있는 팀(EndAt 없음)은 남은 시간이 없다.
    public static TimeSpan GetJungleTeamRewardRemainingTime(JSONNode jungleTeamInfo)
    {
        if (string.IsNullOrEmpty(jungleTeamInfo["EndAt"].Value))
            return TimeSpan.Zero;
        return CMDateTime.GetLeftTimeSpan_FromUTC(jungleTeamInfo["EndAt"].Value);
    }

    public static bool IsJungleTeamRewardEnabled(JSONNode jungleTeamInfo)
    {
        return !string.IsNullOrEmpty(jungleTeamInfo["EndAt"].Value) && GetJungleTeamRewardRemainingTime(jungleTeamInfo) <= TimeSpan.Zero;
    }

    public static int GetGuildWarSpotNumber(GuildWarTeamType guildWarTeamType, int spotNumber)
    {
        return ConstVar.GuildWarSpotNumbers_ByGuildWarTeamType[guildWarTeamType][spotNumber - 1];
    }

    public static void ShowRaidStaminaRefillPopup(int dailyChargedCount)
    {
        var chargeCount = dailyChargedCount + 1;
        if (!TableUtils.Tables.DailyResetInfo.Containskey(chargeCount.ToString()))
        {
            MonoBehaviourSingleton<DialogManager>.Instance.CreateMessage("RaidStaminaCharge_LimitMessage");
            return;
        }

        var cost = TableUtils.Tables.DailyResetInfo.GetCost(chargeCount, "MagicGemCostWhenRaidStaminaCharge");
        DialogManager.CreateCostConfirmPopup("{RaidStaminaCharge_Title}", FormatTranslationString("RaidStaminaCharge_ConfirmMessage", cost), cost, CostType.MagicGem, () =>
        {
            var account = MonoBehaviourSingleton<MyAccountInfo>.Instance;
            MonoBehaviourSingleton<HTTPNetworkManager>.Instance.Request("/raid/stamina/charge", HTTPMethods.Post)
                .Subscribe(data =>
                {
                    account.RaidStamina.Value = data["RaidStamina"].AsInt;
                    account.DailyChargedRaidStaminaCount.Value = data["DailyChargedRaidStaminaCount"].AsInt;
                }, MonoBehaviourSingleton<HTTPNetworkManager>.Instance.ProcessRequestError);
        }, null);
    }

    public static void DelayedUnloadAssetBundle(AssetBundle assetBundle, bool unloadAllLoadedObjects, Action unloadImmediatelyAction)
    {
        Observable.TimerFrame(1).Subscribe(_ =>
        {
            if (assetBundle != null)
                assetBundle.Unload(unloadAllLoadedObjects);
            if (unloadImmediatelyAction != null)
                unloadImmediatelyAction();
        });
    }

    // 점검 상태를 다시 확인: 점검 중이면 onMaintenance(정보), 끝났으면 onRestart 후 onNext
    public static void CheckWorldMaintenance(Action onRestart, Action<JSONNode> onMaintenance, Action<JSONNode> onError, Action onNext)
    {
        MonoBehaviourSingleton<HTTPNetworkManager>.Instance.Request("/world/maintenance", HTTPMethods.Get)
            .Subscribe(data =>
            {
                if (data["Maintenance"].AsBool)
                {
                    onMaintenance(data);
                    return;
                }
                onRestart();
                onNext();
            }, e => onError(null));
    }

    #endregion
}
