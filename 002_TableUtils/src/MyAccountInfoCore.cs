using System;
using System.Collections.Generic;
using System.Linq;
using SimpleJSON;
using UniRx;
using UnityEngine;

// MyAccountInfo의 계정 데이터: 로그인 응답과 각 요청의 ChangedData로 갱신된다.
public partial class MyAccountInfo
{
    public static event ChangePropertyHandler6 LoginResultHandler;
    public bool LoggedIn { get; private set; }
    public bool JustAttended;
    public bool NewInvadedSkirmishResult;
    public JSONNode LastSkirmishGameResult;
    public DateTime StaminaRefilledAt;
    public CampaignContinuousGameInfoCondition CurrentCampaignContinuousGameConditionInfo;
    public int CurrentCampaignContinuousGamePlayCount;
    public int CurrentCampaignContinuousGameRewardCount;

    public readonly ReactiveProperty<string> Nickname = new ReactiveProperty<string>("");
    public readonly ReactiveProperty<int> Level = new ReactiveProperty<int>(1);
    public readonly ReactiveProperty<int> UsedLevel = new ReactiveProperty<int>(0);
    public readonly ReactiveProperty<int> Stamina = new ReactiveProperty<int>(0);
    public readonly ReactiveProperty<int> RaidStamina = new ReactiveProperty<int>(0);
    public readonly ReactiveProperty<int> RaidToken = new ReactiveProperty<int>(0);
    public readonly ReactiveProperty<int> AncientGem = new ReactiveProperty<int>(0);
    public readonly ReactiveProperty<int> EventToken = new ReactiveProperty<int>(0);
    public readonly ReactiveProperty<float> CumulativePayment = new ReactiveProperty<float>(0);
    public readonly ReactiveProperty<int> DailyChargedRaidStaminaCount = new ReactiveProperty<int>(0);
    public readonly ReactiveProperty<int> EquipmentInventorySlotCount = new ReactiveProperty<int>(0);
    public readonly ReactiveProperty<int> UnlockedTeamSkillSequence = new ReactiveProperty<int>(0);
    public readonly ReactiveProperty<int> ConfirmedUnlockedTeamSkillSequence = new ReactiveProperty<int>(0);
    public readonly ReactiveProperty<DateTime> RaidStaminaRefillTime = new ReactiveProperty<DateTime>(DateTime.MinValue);
    public readonly ReactiveProperty<CMDateTime> TimeRewardedAt = new ReactiveProperty<CMDateTime>(CMDateTime.InvalidDateTime);
    public readonly ReactiveProperty<long> CommonJobEventTimeTicked = new ReactiveProperty<long>(0);
    public readonly ReactiveProperty<long> MissionEventTimeTicked = new ReactiveProperty<long>(0);
    public readonly ReactiveProperty<bool> HeroDataChanged = new ReactiveProperty<bool>(false);
    public readonly ReactiveProperty<bool> NewHeroNoticed = new ReactiveProperty<bool>(false);
    public readonly ReactiveProperty<bool> IsParcelExist = new ReactiveProperty<bool>(false);

    public readonly ReactiveProperty<JSONNode> UserLevelShopInfo = new ReactiveProperty<JSONNode>(new JSONClass());
    public readonly ReactiveProperty<JSONNode> AttendanceInfo = new ReactiveProperty<JSONNode>(new JSONClass());
    public readonly ReactiveProperty<JSONNode> AttendanceShopData = new ReactiveProperty<JSONNode>(new JSONArray());
    public readonly ReactiveProperty<JSONNode> MonthlyShopInfo = new ReactiveProperty<JSONNode>(new JSONClass());
    public readonly ReactiveProperty<JSONNode> ShopInfo = new ReactiveProperty<JSONNode>(new JSONClass());
    public readonly ReactiveProperty<JSONNode> CashPackageShopPurchases = new ReactiveProperty<JSONNode>(new JSONClass());
    public readonly ReactiveProperty<JSONNode> SummonTemple = new ReactiveProperty<JSONNode>(new JSONClass());
    public readonly ReactiveProperty<JSONNode> TimeRift = new ReactiveProperty<JSONNode>(new JSONClass());
    public readonly ReactiveProperty<JSONNode> ArenaData = new ReactiveProperty<JSONNode>(new JSONClass());
    public readonly ReactiveProperty<JSONNode> RandomArenaData = new ReactiveProperty<JSONNode>(new JSONClass());
    public readonly ReactiveProperty<JSONNode> SkirmishInfo = new ReactiveProperty<JSONNode>(new JSONClass());
    public readonly ReactiveProperty<JSONNode> SkirmishResults = new ReactiveProperty<JSONNode>(new JSONArray());
    public readonly ReactiveProperty<JSONNode> JungleInfo = new ReactiveProperty<JSONNode>(new JSONClass());
    public readonly ReactiveProperty<JSONNode> SystemData = new ReactiveProperty<JSONNode>(new JSONClass());
    public readonly ReactiveProperty<JSONNode> CampaignProgress = new ReactiveProperty<JSONNode>(null);
    public readonly ReactiveProperty<JSONNode> CampaignBackgroundPlay = new ReactiveProperty<JSONNode>(new JSONClass());
    public readonly ReactiveProperty<JSONNode> EpisodeBackgroundPlay = new ReactiveProperty<JSONNode>(new JSONClass());
    public readonly ReactiveProperty<JSONNode> CombinationUsages = new ReactiveProperty<JSONNode>(new JSONArray());
    public readonly ReactiveProperty<JSONNode> QuestInfo = new ReactiveProperty<JSONNode>(new JSONClass());
    public readonly ReactiveProperty<JSONNode> QuestProgressInfo = new ReactiveProperty<JSONNode>(new JSONClass());
    public readonly ReactiveProperty<JSONNode> InventoryPieces = new ReactiveProperty<JSONNode>(new JSONClass());
    public readonly ReactiveProperty<JSONNode> InventoryShards = new ReactiveProperty<JSONNode>(new JSONClass());
    public readonly ReactiveProperty<JSONNode> InventoryClearTickets = new ReactiveProperty<JSONNode>(new JSONClass());
    public readonly ReactiveProperty<JSONNode> InventoryEquipmentSeals = new ReactiveProperty<JSONNode>(new JSONClass());
    public readonly ReactiveProperty<JSONNode> InventoryJungleMaps = new ReactiveProperty<JSONNode>(new JSONClass());
    public readonly ReactiveProperty<JSONArray> Parcels = new ReactiveProperty<JSONArray>(new JSONArray());
    public readonly ReactiveProperty<GuildInfo> GuildInfo = new ReactiveProperty<GuildInfo>(null);
    public readonly ReactiveProperty<List<JSONNode>> TimeEventDatas = new ReactiveProperty<List<JSONNode>>(new List<JSONNode>());
    public readonly ReactiveProperty<Dictionary<string, JSONNode>> Equipments = new ReactiveProperty<Dictionary<string, JSONNode>>(new Dictionary<string, JSONNode>());
    public readonly ReactiveProperty<Dictionary<string, JSONNode>> HeroCollectionDictionary = new ReactiveProperty<Dictionary<string, JSONNode>>(new Dictionary<string, JSONNode>());
    public readonly ReactiveProperty<Dictionary<string, JSONNode>> HeroCollectionSetDictionary = new ReactiveProperty<Dictionary<string, JSONNode>>(new Dictionary<string, JSONNode>());
    public readonly ReactiveProperty<Dictionary<string, JSONNode>> MissionEventDatas = new ReactiveProperty<Dictionary<string, JSONNode>>(new Dictionary<string, JSONNode>());
    public readonly ReactiveProperty<Dictionary<string, JSONNode>> JobEventDatas = new ReactiveProperty<Dictionary<string, JSONNode>>(new Dictionary<string, JSONNode>());
    public readonly ReactiveProperty<Dictionary<string, JSONNode>> WorldJobEventDatas = new ReactiveProperty<Dictionary<string, JSONNode>>(new Dictionary<string, JSONNode>());
    public readonly ReactiveProperty<Dictionary<string, List<JSONNode>>> CampaignStepClears = new ReactiveProperty<Dictionary<string, List<JSONNode>>>(new Dictionary<string, List<JSONNode>>());
    public readonly ReactiveProperty<Dictionary<string, Dictionary<string, JSONNode>>> AllEventShopPurchases = new ReactiveProperty<Dictionary<string, Dictionary<string, JSONNode>>>(new Dictionary<string, Dictionary<string, JSONNode>>());

    public readonly ChallengeQuestDatas ChallengeQuestDatas = new ChallengeQuestDatas();
    public readonly SubInventory HeroSubInventory = new SubInventory(MyEnum.SubInventoryType.Hero);
    public readonly SubInventory EquipmentSubInventory = new SubInventory(MyEnum.SubInventoryType.Equipment);
    public readonly Dictionary<int, string> ChatMacro = new Dictionary<int, string>();
    public readonly Dictionary<string, JSONNode> CombinationUsagesByCombinationSystemIndex = new Dictionary<string, JSONNode>();
    public readonly Dictionary<string, MyEnum.HeroCollectionSetStatus> AllHeroCollectionSetStatus = new Dictionary<string, MyEnum.HeroCollectionSetStatus>();
    public readonly List<string> HeroCollectionAlarmOnListList = new List<string>();
    public readonly MultiDictionary<string, int> HaveOwnedMaxLevelHeroList = new MultiDictionary<string, int>();
    public MyEnum.CampaignDifficulty[] CurrentCampaignDifficulty_ByLand = new MyEnum.CampaignDifficulty[LandCount];
    public int[,] CurrentActIndex_ByLandAndCampaignDifficulty = new int[LandCount, (int)MyEnum.CampaignDifficulty.Count];
    public int CurrentLandSlot;
    private const int ActCountPerLand = 5;
    private const int LandCount = 10;

    private readonly Dictionary<string, HeroData> _heroDatas = new Dictionary<string, HeroData>();
    private readonly Dictionary<string, JSONNode> DicJobDataByJobIndex = new Dictionary<string, JSONNode>();
    private readonly Dictionary<string, JSONNode> DicWorldJobDataByWorldJobIndex = new Dictionary<string, JSONNode>();
    private readonly Dictionary<string, ReactiveProperty<JSONNode>> _products = new Dictionary<string, ReactiveProperty<JSONNode>>();
    private List<JSONNode> PopupNoticeInfos = new List<JSONNode>();
    private DateTime _boughtShopAt = DateTime.MinValue;
    private string[] _userTags = new string[0];

    protected override bool DontDestroy { get { return true; } }

    protected override void Awake()
    {
        base.Awake();
        _products["Piece"] = InventoryPieces;
        _products["Shard"] = InventoryShards;
        _products["ClearTicket"] = InventoryClearTickets;
        _products["EquipmentSeal"] = InventoryEquipmentSeals;
        _products["JungleMap"] = InventoryJungleMaps;
        // 잡 이벤트, 미션 이벤트가 시작하거나 끝나면 알린다 (1초마다 확인)
        Observable.Interval(TimeSpan.FromSeconds(1)).TakeUntilDestroy(this).Subscribe(_ =>
        {
            Tick(CommonJobEventTimeTicked, ref _activeJobEvents, ActiveTimeEventIds(MyEnum.TimeEventWhat.JobEvent) + ";" + ActiveTimeEventIds(MyEnum.TimeEventWhat.WorldJobEvent));
            Tick(MissionEventTimeTicked, ref _activeMissionEvents, ActiveTimeEventIds(MyEnum.TimeEventWhat.MissionEvent));
        });
    }

    private string _activeJobEvents, _activeMissionEvents;

    private string ActiveTimeEventIds(MyEnum.TimeEventWhat what)
    {
        return string.Join(",", TimeEventDatas.Value.Where(e => e["What"].Value == what.ToString() && Util.IsTimeEventActive(Util.GetTimeEventState(e))).Select(e => e["Id"].Value));
    }

    private static void Tick(ReactiveProperty<long> ticked, ref string last, string now)
    {
        if (last != null && last != now)
            ticked.Value++;
        last = now;
    }

    #region Login & account data
    public void SetMyAccount(JSONNode jData)
    {
        foreach (string key in jData.Keys)
            SetMyAccountWithKey(key, jData[key]);
        LoggedIn = true;
        HeroSubInventory.OnLogin();
        EquipmentSubInventory.OnLogin();
        if (LoginResultHandler != null)
            LoginResultHandler(jData);
    }

    public void ApplyChangedData(JSONNode jChanged, MyEnum.TapjoyWhence whence)
    {
        foreach (string key in jChanged.Keys)
        {
            MyEnum.CurrencyType currencyType;
            ReactiveProperty<int> currency = GetCurrency(key);
            if (whence != MyEnum.TapjoyWhence.NoTrack && currency != null && Enum.TryParse(key, out currencyType))
                TapjoyManager.TrackChangedCurrency(currencyType, whence, jChanged[key].AsInt - currency.Value);
            SetMyAccountWithKey(key, jChanged[key], true, true);
        }
    }

    private ReactiveProperty<int> GetCurrency(string key)
    {
        switch (key)
        {
            case "Level": return Level;
            case "UsedLevel": return UsedLevel;
            case "Stamina": return Stamina;
            case "RaidStamina": return RaidStamina;
            case "RaidToken": return RaidToken;
            case "AncientGem": return AncientGem;
            case "EventToken": return EventToken;
            case "DailyChargedRaidStaminaCount": return DailyChargedRaidStaminaCount;
            case "EquipmentInventorySlotCount": return EquipmentInventorySlotCount;
            case "UnlockedTeamSkillSequence": return UnlockedTeamSkillSequence;
            case "HeroSubInventoryCount": return HeroSubInventory.SubInventoryCount;
            case "EquipmentSubInventoryCount": return EquipmentSubInventory.SubInventoryCount;
        }
        return null;
    }

    private ReactiveProperty<JSONNode> GetJSONProperty(string key)
    {
        switch (key)
        {
            case "UserLevelShop": return UserLevelShopInfo;
            case "Attendance": return AttendanceInfo;
            case "AttendanceShop": return AttendanceShopData;
            case "MonthlyShop": return MonthlyShopInfo;
            case "Shop": return ShopInfo;
            case "CashPackageShop": return CashPackageShopPurchases;
            case "SummonTemple": return SummonTemple;
            case "TimeRift": return TimeRift;
            case "Arena": return ArenaData;
            case "RandomArena": return RandomArenaData;
            case "Skirmish": return SkirmishInfo;
            case "SkirmishResults": return SkirmishResults;
            case "Jungle": return JungleInfo;
            case "System": return SystemData;
            case "CampaignProgress": return CampaignProgress;
            case "CampaignBackgroundPlay": return CampaignBackgroundPlay;
            case "EpisodeBackgroundPlay": return EpisodeBackgroundPlay;
            case "CombinationUsages": return CombinationUsages;
        }
        return null;
    }

    // 서버 응답의 키 하나로 계정 데이터를 갱신한다. bForceNotify면 값이 같아도 알린다. bChanged면 목록은 바뀐 항목만 담고 있다.
    public void SetMyAccountWithKey(string key, JSONNode value, bool bForceNotify = false, bool bChanged = false)
    {
        ReactiveProperty<int> currency = GetCurrency(key);
        ReactiveProperty<JSONNode> jProperty = GetJSONProperty(key);
        if (currency != null)
            SetValue(currency, value.AsInt, bForceNotify);
        else if (jProperty != null)
            SetValue(jProperty, value, bForceNotify);
        else switch (key)
        {
            case "Nickname": Nickname.Value = value.Value; break;
            case "CumulativePayment": CumulativePayment.Value = value.AsFloat; break;
            case "UserTags": _userTags = value.Childs.Select(tag => tag.Value).ToArray(); break;
            case "StaminaRefilledAt": StaminaRefilledAt = CMDateTime.ParseFromUTC(value.Value).ToLocalTime(); break;
            case "RaidStaminaRefillTime": RaidStaminaRefillTime.Value = CMDateTime.ParseFromUTC(value.Value).ToLocalTime(); break;
            case "TimeRewardedAt": TimeRewardedAt.SetValueAndForceNotify(CMDateTime.ParseFromUTC(value.Value)); break;
            case "ConfirmedUnlockedTeamSkillSequence": ConfirmedUnlockedTeamSkillSequence.Value = GetInt("ConfirmedUnlockedTeamSkillSequence", value.AsInt); break;
            case "Heroes": SetHeroes(value, bChanged); break;
            case "DeletedHeroIds": foreach (JSONNode id in value.Childs) _heroDatas.Remove(id.Value); HeroDataChanged.SetValueAndForceNotify(true); break;
            case "Equipments": // 장비는 로컬 테이블 값(EquipmentStatInfo)을 붙여 둔다
                foreach (JSONNode equipment in value.Childs) equipment["EquipmentStatInfo"] = TableUtils.Tables.EquipmentStatInfo.GetByEquipmentIndex(equipment["Index"].Value);
                SetEquipments(value, bChanged); break;
            case "DeletedEquipmentIds": foreach (JSONNode id in value.Childs) Equipments.Value.Remove(id.Value); Equipments.SetValueAndForceNotify(Equipments.Value); break;
            case "HeroCollections": SetDictionary(HeroCollectionDictionary, value, "EvolveIndex", bChanged); UpdateAlarmOnList_FromHeroCollection(); UpdateHaveOwnedMaxLevelHeroList_FromHeroCollection(); break;
            case "HeroCollectionSets": SetDictionary(HeroCollectionSetDictionary, value, "GroupIndex", bChanged); RefreshAllHeroCollectionSetStatus(); break;
            case "NewHeroNoticed": NewHeroNoticed.SetValueAndForceNotify(value.AsBool); break;
            case "Products": SetProducts(value, bChanged); break;
            case "HeroSubInventories": HeroSubInventory.OnChangedData(value); break;
            case "EquipmentSubInventories": EquipmentSubInventory.OnChangedData(value); break;
            case "Guild": SetGuildData(value); break;
            case "GuildWar": GuildWarManager.Instance.RefreshGuildWarData(value); break;
            case "TimeEvents": TimeEventDatas.SetValueAndForceNotify(value.Childs.ToList()); break;
            case "MissionEvents": SetDictionary(MissionEventDatas, value, "Type", bChanged); break;
            case "JobEvents": SetDictionary(JobEventDatas, value, "Index", bChanged, () => RefreshJobData(JobEventDatas.Value, DicJobDataByJobIndex, "Jobs")); break;
            case "WorldJobEvents": SetDictionary(WorldJobEventDatas, value, "Index", bChanged, () => RefreshJobData(WorldJobEventDatas.Value, DicWorldJobDataByWorldJobIndex, "WorldJobs")); break;
            case "Quests": foreach (string questType in value.Keys) SetQuestInfo((MyEnum.QuestType)Enum.Parse(typeof(MyEnum.QuestType), questType), value[questType]); break;
            case "ChallengeQuests": ChallengeQuestDatas.OnChangedList(value, !bChanged); break;
            case "ChallengeQuestPacks": ChallengeQuestDatas.OnChangedPack(value, !bChanged); break;
            case "CampaignStepClears": SetCampaignStepClears(value, bChanged); break;
            case "Episodes": if (bChanged) EpisodeManager.UpdateEpisodes(value.AsArray); else EpisodeManager.SetEpisodes(value.AsArray); break;
            case "CombinationUsagesByIndex": foreach (JSONNode usage in value.Childs) CombinationUsagesByCombinationSystemIndex[usage["CombinationSystemIndex"].Value] = usage; CombinationUsages.SetValueAndForceNotify(value); break;
            case "ChatMacros": ResetChatMacro(value); break;
            case "PopupNotices": ResetPopupNoticeInfo(value); break;
            case "EventShops": foreach (JSONNode eventShop in value.Childs) UpdateEventShop(eventShop); break;
            case "Parcels": Parcels.Value = value.AsArray; break;
        }
    }

    private static void SetValue<T>(ReactiveProperty<T> property, T value, bool bForceNotify)
    {
        if (bForceNotify)
            property.SetValueAndForceNotify(value);
        else
            property.Value = value;
    }

    // the data derived from the dictionary is refreshed before its listeners hear of the change
    private static void SetDictionary(ReactiveProperty<Dictionary<string, JSONNode>> property, JSONNode value, string keyName, bool bChanged, Action refreshDerived = null)
    {
        if (!bChanged)
            property.Value.Clear();
        foreach (JSONNode item in value.Childs)
            property.Value[item[keyName].Value] = item;
        if (refreshDerived != null)
            refreshDerived();
        property.SetValueAndForceNotify(property.Value);
    }

    private static void RefreshJobData(Dictionary<string, JSONNode> events, Dictionary<string, JSONNode> jobsByIndex, string jobsKey)
    {
        jobsByIndex.Clear();
        foreach (JSONNode jEvent in events.Values)
            foreach (JSONNode job in jEvent[jobsKey].Childs)
                jobsByIndex[job["Index"].Value] = job;
    }

    public void SetQuestInfo(MyEnum.QuestType questType, JSONNode jData)
    {
        QuestInfo.Value[questType.ToString()] = jData["Quests"];
        QuestProgressInfo.Value[questType.ToString()] = jData["Progress"];
        QuestInfo.SetValueAndForceNotify(QuestInfo.Value);
        QuestProgressInfo.SetValueAndForceNotify(QuestProgressInfo.Value);
    }

    public void SetWorldJobEventData(string worldJobEventIndex, JSONNode jData)
    {
        WorldJobEventDatas.Value[worldJobEventIndex] = jData;
        RefreshJobData(WorldJobEventDatas.Value, DicWorldJobDataByWorldJobIndex, "WorldJobs");
        WorldJobEventDatas.SetValueAndForceNotify(WorldJobEventDatas.Value);
    }

    private void SetCampaignStepClears(JSONNode value, bool bChanged)
    {
        if (!bChanged)
            CampaignStepClears.Value.Clear();
        foreach (string campaignName in value.Keys)
            CampaignStepClears.Value[campaignName] = value[campaignName].Childs.ToList();
        CampaignStepClears.SetValueAndForceNotify(CampaignStepClears.Value);
        UpdateCurrentCampaignToPlayableLastCampaign();
    }

    public bool IsCampaignGameCleared(string campaignName, int act, int step)
    {
        return CampaignStepClears.Value.ContainsKey(campaignName)
            && CampaignStepClears.Value[campaignName].Exists(clear => clear["Act"].AsInt == act && clear["Step"].AsInt == step);
    }

    private int GetLastPlayableActIndexOfLand(MyEnum.CampaignDifficulty difficulty, int landSlot)
    {
        string campaignName = difficulty + "Campaign";
        int clearedAct = CampaignStepClears.Value.ContainsKey(campaignName) && CampaignStepClears.Value[campaignName].Count > 0
            ? CampaignStepClears.Value[campaignName].Max(clear => clear["Act"].AsInt) : 1;
        return Mathf.Clamp(clearedAct - 1 - landSlot * ActCountPerLand, 0, ActCountPerLand - 1);
    }

    private int GetLastPlayableLandSlot(MyEnum.CampaignDifficulty difficulty)
    {
        string campaignName = difficulty + "Campaign";
        if (!CampaignStepClears.Value.ContainsKey(campaignName) || CampaignStepClears.Value[campaignName].Count == 0)
            return 0;
        return Mathf.Clamp((CampaignStepClears.Value[campaignName].Max(clear => clear["Act"].AsInt) - 1) / ActCountPerLand, 0, LandCount - 1);
    }

    public bool ExistAnyUserTags(JSONNode tagNames)
    {
        return tagNames.Childs.Any(tag => _userTags.Contains(tag.Value));
    }

    // 진행 중인(항상/기간 한정) 타임 이벤트. hasCustomParams면 CustomParams가 있는 이벤트만 돌려준다.
    public List<TimeEventState> GetTimeEventsBy(MyEnum.TimeEventWhat what, System.Predicate<TimeEventState> where = null, bool hasCustomParams = false)
    {
        var lst = GetTimeEventsBy(what, true, where);
        if (hasCustomParams)
            lst = lst.FindAll(state => state.TimeEventData["CustomParams"].Count > 0);
        return lst;
    }
    #endregion

    #region Hero & Equipment
    private void SetHeroes(JSONNode value, bool bChanged)
    {
        if (!bChanged)
            _heroDatas.Clear();
        foreach (JSONNode jHero in value.Childs)
        {
            HeroData heroData;
            if (_heroDatas.TryGetValue(jHero["Id"].Value, out heroData))
                heroData.SetData(jHero);
            else
                _heroDatas[jHero["Id"].Value] = new HeroData(jHero);
        }
        HeroDataChanged.SetValueAndForceNotify(true);
    }

    public HeroData GetHeroData(string heroId)
    {
        HeroData heroData;
        return _heroDatas.TryGetValue(heroId, out heroData) ? heroData : null;
    }

    public Dictionary<string, HeroData> GetAllHeroDatas()
    {
        return _heroDatas;
    }

    public List<HeroData> GetAllHeroDataByUnitType(MyEnum.UnitType unitType)
    {
        return _heroDatas.Values.Where(heroData => heroData.GetCsvValue("UnitType").Value == unitType.ToString() || (unitType == MyEnum.UnitType.Hero && heroData.GetCsvValue("UnitType").Value == "")).ToList();
    }

    // 바뀐 장비는 화면들이 들고 있는 그 장비 노드에 덮어쓴다 (새 노드로 바꾸지 않는다)
    private void SetEquipments(JSONNode value, bool bChanged)
    {
        if (!bChanged)
            Equipments.Value.Clear();
        foreach (JSONNode equipment in value.Childs)
        {
            JSONNode jEquipment;
            if (Equipments.Value.TryGetValue(equipment["Id"].Value, out jEquipment))
                foreach (string key in equipment.Keys)
                    jEquipment[key] = equipment[key];
            else
                Equipments.Value[equipment["Id"].Value] = equipment;
        }
        Equipments.SetValueAndForceNotify(Equipments.Value);
    }

    public JSONNode GetEquipment(string equipmentId)
    {
        JSONNode equipment;
        return Equipments.Value.TryGetValue(equipmentId, out equipment) ? equipment : null;
    }

    public string GetHeroIdByEquippedEquipmentId(string equipmentId)
    {
        foreach (HeroData heroData in _heroDatas.Values)
            if (heroData.EquipmentIds.Any(id => id.Value == equipmentId))
                return heroData.HeroId;
        return string.Empty;
    }

    public bool IsEquippedEquipment(string equipmentId)
    {
        return !string.IsNullOrEmpty(GetHeroIdByEquippedEquipmentId(equipmentId));
    }

    public bool ConfirmEquipmentInventoryFull()
    {
        if (Equipments.Value.Count < EquipmentInventorySlotCount.Value)
            return false;
        MonoBehaviourSingleton<DialogManager>.Instance.CreateMessage("EquipmentInventoryFull");
        return true;
    }
    #endregion

    #region Inventory
    private void SetProducts(JSONNode value, bool bChanged)
    {
        if (!bChanged)
            foreach (ReactiveProperty<JSONNode> products in _products.Values)
                products.Value = new JSONClass();
        foreach (JSONNode product in value.Childs)
        {
            string type = product["Type"].Value;
            if (!_products.ContainsKey(type))
                _products[type] = new ReactiveProperty<JSONNode>(new JSONClass());
            string key = product.ContainsKey("Id") ? product["Id"].Value : product["Index"].Value;
            if (product["Count"].AsInt <= 0)
                _products[type].Value.Remove(key);
            else
                _products[type].Value[key] = product;
        }
        foreach (ReactiveProperty<JSONNode> products in _products.Values)
            products.SetValueAndForceNotify(products.Value);
        HeroDataChanged.SetValueAndForceNotify(true);
    }

    private JSONNode GetProducts(string type)
    {
        ReactiveProperty<JSONNode> products;
        return _products.TryGetValue(type, out products) ? products.Value : new JSONClass();
    }

    public JSONNode InventoryExpBooksByIndex { get { return GetProducts("ExpBook"); } }
    public JSONNode GetEvolveMaterialProducts() { return GetProducts("EvolveMaterial"); }
    public JSONNode GetPromotionMaterialProducts() { return GetProducts("PromotionMaterial"); }
    public JSONNode GetRuneProductDictionary() { return GetProducts("Rune"); }

    public JSONNode GetInventoryProductByIndex(string type, string index)
    {
        return GetProducts(type).Childs.FirstOrDefault(product => product["Index"].Value == index) ?? new JSONClass();
    }

    public int GetPieceCount(string index) { return GetOwnPropertyCountByIndex("Piece", index); }
    public int GetShardCount(string index) { return GetOwnPropertyCountByIndex("Shard", index); }

    public int GetOwnPropertyCountByIndex(string type, string index)
    {
        ReactiveProperty<int> currency = GetCurrency(type);
        if (currency != null)
            return currency.Value;
        if (type == "Hero")
            return _heroDatas.Values.Count(heroData => heroData.HeroIndex == index);
        if (type == "Equipment")
            return Equipments.Value.Values.Count(equipment => equipment["Index"].Value == index);
        return GetProducts(type).Childs.Where(product => product["Index"].Value == index).Sum(product => Math.Max(1, product["Count"].AsInt));
    }

    public bool HaveRampartTicket()
    {
        return GetOwnPropertyCountByIndex("ClearTicket", "RampartTicket") > 0;
    }

    // 소환의 신전 정보에 맞는 소환 티켓이 있으면 그 티켓의 Index를 돌려준다.
    public string HaveSummonTicket_BySummonTempleInfo(JSONNode summonTempleInfo)
    {
        foreach (JSONNode ticket in TableUtils.Tables.SummonTicketInfo.GetTable().Childs)
            if (ticket["SummonTempleIndex"].Value == summonTempleInfo["Index"].Value && GetOwnPropertyCountByIndex("SummonTicket", ticket["Index"].Value) > 0)
                return ticket["Index"].Value;
        return string.Empty;
    }
    #endregion

    #region Summon
    public static MyEnum.FreeSummonState GetFreeSummonState(JSONNode summonTempleInfo, ref TimeSpan leftTime)
    {
        string freeText;
        return GetFreeSummonState(summonTempleInfo, out freeText, out leftTime);
    }

    // 무료 소환: 마지막 무료 소환 시각(SummonTemple.FreeSummonedAt)에서 FreeSummonCoolTimeSeconds가 지나면 가능하다.
    public static MyEnum.FreeSummonState GetFreeSummonState(JSONNode summonTempleInfo, out string freeText, out TimeSpan leftTime)
    {
        freeText = string.Empty;
        leftTime = TimeSpan.Zero;
        int coolTime = summonTempleInfo["FreeSummonCoolTimeSeconds"].AsInt;
        if (coolTime <= 0)
            return MyEnum.FreeSummonState.Disable;
        JSONNode summonedAt = Instance.SummonTemple.Value["FreeSummonedAt"][summonTempleInfo["Index"].Value];
        if (!string.IsNullOrEmpty(summonedAt.Value))
            leftTime = CMDateTime.ParseFromUTC(summonedAt.Value).AddSeconds(coolTime).GetLeftTimeSpan(true);
        if (leftTime > TimeSpan.Zero)
        {
            freeText = TimeManager.GetLeftTimeInFormat(leftTime);
            return MyEnum.FreeSummonState.EnableAfterTime;
        }
        freeText = "{Free}";
        return MyEnum.FreeSummonState.Enable;
    }

    public bool IsAbleToSummonFree(string summonTempleIndex)
    {
        TimeSpan leftTime = TimeSpan.Zero;
        return GetFreeSummonState(TableUtils.Tables.SummonTempleInfo.Get(summonTempleIndex), ref leftTime) == MyEnum.FreeSummonState.Enable;
    }
    #endregion

    #region Guild
    public void SetGuildData(JSONNode jGuildData, bool bNotify = true)
    {
        // GuildId 가 없으면 내 길드의 바뀐 값만 온 것이다
        if (jGuildData != null && !jGuildData.ContainsKey("GuildId") && IsJoinedGuild())
            jGuildData["GuildId"] = GuildInfo.Value.GuildId;
        if (jGuildData == null || string.IsNullOrEmpty(jGuildData["GuildId"].Value))
        {
            GuildInfo.Value = null;
            return;
        }
        GuildInfo guildInfo = GuildInfoManager.GetGuildInfo(jGuildData["GuildId"].Value);
        guildInfo.SetData(jGuildData);
        if (bNotify)
            GuildInfo.SetValueAndForceNotify(guildInfo);
        else
            GuildInfo.Value = guildInfo;
        if (jGuildData.ContainsKey("GuildWarId"))
            GuildWarManager.Instance.GuildWarId = jGuildData["GuildWarId"].Value;
        if (jGuildData.ContainsKey("GuildWarLifecycle"))
            GuildWarManager.Instance.SetGuildWarLifecycleData(jGuildData["GuildWarLifecycle"]);
        if (jGuildData.ContainsKey("GuildWarApplication"))
            GuildWarManager.Instance.SetGuildWarApplicationData(jGuildData["GuildWarApplication"], true);
        if (jGuildData.ContainsKey("GuildWarResult"))
            GuildWarManager.Instance.SetGuildWarResultData(jGuildData["GuildWarResult"]);
        // 길드전에 들어가 있으면 그 길드전의 정보를 받는다
        if (!string.IsNullOrEmpty(GuildWarManager.Instance.GuildWarId) && !GuildWarManager.Instance.GuildWarDataInitialized)
            MonoBehaviourSingleton<HTTPNetworkManager>.Instance.GetGuildWar_AsObservable().Subscribe();
    }

    public bool IsJoinedGuild()
    {
        return GuildInfo.Value != null;
    }

    public bool IsGuildMaster()
    {
        return IsJoinedGuild() && GuildInfo.Value.GetGuildMasterInfo().Nickname == Nickname.Value;
    }
    #endregion

    #region Skirmish
    public void UpdateSkirmishInfo()
    {
        MonoBehaviourSingleton<HTTPNetworkManager>.Instance.Request("/skirmish", BestHTTP.HTTPMethods.Get, null, false)
            .Subscribe(data => SkirmishInfo.SetValueAndForceNotify(data), MonoBehaviourSingleton<HTTPNetworkManager>.Instance.ProcessRequestError);
    }

    public void UpdateSkirmishResults(JSONArray results)
    {
        NewInvadedSkirmishResult = results.Childs.Any(result => !result["Read"].AsBool);
        SkirmishResults.SetValueAndForceNotify(results);
    }

    public JSONNode GetLatestSkirmishResult()
    {
        return SkirmishResults.Value.Count > 0 ? SkirmishResults.Value[0] : null;
    }
    #endregion

    #region Background play
    // 방치 플레이가 끝났으면 결과를 받을 수 있도록 정보를 갱신한다.
    public void CheckBackgroundPlayEnd(MyEnum.GAME_MODE gameMode)
    {
        ReactiveProperty<JSONNode> backgroundPlay = gameMode == MyEnum.GAME_MODE.Episode ? EpisodeBackgroundPlay : CampaignBackgroundPlay;
        if (backgroundPlay.Value.ContainsKey("EndAt") && CMDateTime.ParseFromUTC(backgroundPlay.Value["EndAt"].Value).GetLeftTimeSpan(true) <= TimeSpan.Zero)
            backgroundPlay.SetValueAndForceNotify(backgroundPlay.Value);
    }
    #endregion

    #region Team skill
    public List<string> GetTeamSkillIndices(MyEnum.GAME_MODE gameMode, string groupName)
    {
        string indices = GetString("TeamSkillIndices_" + gameMode + "_" + groupName, string.Empty);
        return string.IsNullOrEmpty(indices) ? new List<string>() : indices.Split(',').ToList();
    }

    public void SaveTeamSkillIndices(MyEnum.GAME_MODE gameMode, string groupName, List<string> teamSkillIndices)
    {
        SetString("TeamSkillIndices_" + gameMode + "_" + groupName, string.Join(",", teamSkillIndices.ToArray()));
    }

    public IObservable<JSONNode> UpdateUnlockTeamSkill_AsObservable(string teamSkillInfoIndex)
    {
        JSONNode jParams = new JSONClass();
        jParams["TeamSkillInfoIndex"] = teamSkillInfoIndex;
        return MonoBehaviourSingleton<HTTPNetworkManager>.Instance.Request("/user/team-skill/unlock", BestHTTP.HTTPMethods.Post, jParams)
            .Do(_ => { }, MonoBehaviourSingleton<HTTPNetworkManager>.Instance.ProcessRequestError);
    }

    public void SaveConfirmedUnlockTeamSkillSequence()
    {
        ConfirmedUnlockedTeamSkillSequence.Value = UnlockedTeamSkillSequence.Value;
        SetInt("ConfirmedUnlockedTeamSkillSequence", ConfirmedUnlockedTeamSkillSequence.Value);
    }
    #endregion

    #region PlayerPrefs (계정별)
    private string AccountKey(string key)
    {
        return _playerPrefsVersion + "^" + MyAuthInfo.UniqueId + "^" + key;
    }

    public bool HasKey(string key) { return PlayerPrefs.HasKey(AccountKey(key)); }
    public void DeleteKey(string key) { PlayerPrefs.DeleteKey(AccountKey(key)); }
    public int GetInt(string key, int defaultValue = 0) { return PlayerPrefs.GetInt(AccountKey(key), defaultValue); }
    public void SetInt(string key, int value) { PlayerPrefs.SetInt(AccountKey(key), value); }
    public string GetString(string key, string defaultValue = "") { return PlayerPrefs.GetString(AccountKey(key), defaultValue); }
    public void SetString(string key, string value) { PlayerPrefs.SetString(AccountKey(key), value); }
    public bool GetBool(string key, bool defaultValue = false) { return GetInt(key, defaultValue ? 1 : 0) != 0; }
    public void SetBool(string key, bool value) { SetInt(key, value ? 1 : 0); }
    #endregion
}
