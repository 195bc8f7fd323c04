/*
 * Keeps one lazily built instance per table kind in a static dictionary, so every part of the
 * program reads the same table object until the cache is cleared. The generic GetTable builds an
 * instance the first time a key is requested and returns the stored one after that. The long list
 * of static properties routes each named table through GetTable with a fixed enum key and type.
 * The non-generic GetTable only looks in the cache and never builds anything. CachingTables and
 * the two debug methods read properties to force loading, and the debug methods log managed heap
 * growth measured with GC.GetTotalMemory. The three Clear methods drop entries, and the next
 * property read then builds a new instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Assertions;

namespace TableUtils
{
    /// <summary>
    /// All members are static and the class has no instance state, so the cache is shared by every
    /// caller in the program.
    /// </summary>
    public class Tables
    {
        /// <summary>
        /// Maps each table key to the single instance built for it. Entries are added only by the
        /// generic GetTable and removed only by the Clear methods, so an instance stays alive until
        /// one of those removes it. The stored object's runtime type is whatever T first requested
        /// that key, and later reads must ask with a compatible type.
        /// </summary>
        private static Dictionary<MyEnum.Table, TableInfoBase> _cachedTables = new Dictionary<MyEnum.Table, TableInfoBase>();

        /// <summary>
        /// Returns the cached table for tableType and builds it on the first request. T chooses
        /// both the class to instantiate and the type the result is cast to. For a given key, every
        /// caller should use the type used the first time or a base of it. Asking with an unrelated
        /// T makes the final cast throw InvalidCastException, even though the entry exists.
        /// </summary>
        public static T GetTable<T> (MyEnum.Table tableType) where T : TableInfoBase
        {
            // A hit skips construction entirely, so whatever the constructor does happens once per
            // key until that key is cleared.
            if (!_cachedTables.ContainsKey(tableType))
            {
                // typeof(T) is the static generic argument, so the branch below tests the exact
                // requested type, not the enum key.
                var tableClass = typeof(T);

                // This is exact equality, not an assignability test, so only these two classes get
                // the constructor that takes a name. A subclass requested under its own type falls
                // to the else branch and needs a parameterless constructor. Because ConfigInfoBase
                // is accepted as T, it must itself derive from TableInfoBase.
                if (tableClass == typeof(TableInfoBase) || tableClass == typeof(ConfigInfoBase))
                {
                    // The enum member's name is the single constructor argument. For example, the
                    // UserConfigInfo property builds new ConfigInfoBase("UserConfigInfo"), so
                    // renaming an enum member changes the string these instances receive. If
                    // Activator throws, the assignment never runs and nothing is cached for that
                    // key.
                    _cachedTables[tableType] = (TableInfoBase)(T)Activator.CreateInstance(tableClass, new object[] { tableType.ToString() } );
                }
                else
                {
                    // Typed tables are built with no arguments. An exception from construction
                    // propagates and leaves the key uncached, so the next call tries again.
                    _cachedTables[tableType] = (TableInfoBase)(T)Activator.CreateInstance(tableClass);
                }
            }

            // This cast is where a mismatch surfaces when a key was first cached under a
            // different, incompatible T.
            return (T)_cachedTables[tableType];
        }

        /// <summary>
        /// Cache-only lookup: it returns null for a table that was never requested or has since
        /// been cleared, and it never triggers loading. Callers must handle null or load the table
        /// through its property first.
        /// </summary>
        public static TableInfoBase GetTable(MyEnum.Table tableType)
        {
            if (!_cachedTables.ContainsKey(tableType))
                return null;

            // The entry comes back as TableInfoBase. Callers who need a specific class must cast,
            // and that cast fails for entries built as the plain base class, such as ShardInfo.
            return _cachedTables[tableType];
        }

        /// <summary>
        /// Each property is a shortcut for GetTable with a fixed key and type. The first read
        /// builds the table and later reads return the cached instance. The property stores nothing
        /// itself, so a read after a Clear call yields a freshly built instance. The setters have
        /// empty bodies, so assigning from inside the class changes nothing.
        /// </summary>
        public static ReservedGameTimeInfo ReservedGameTimeInfo { get { return GetTable<ReservedGameTimeInfo> (MyEnum.Table.ReservedGameTimeInfo); } private set {} }
        public static ProbabilityInfo ProbabilityInfo { get { return GetTable<ProbabilityInfo> (MyEnum.Table.ProbabilityInfo); } private set {} }
        public static EquipmentTranscendenceInfo EquipmentTranscendenceInfo { get { return GetTable<EquipmentTranscendenceInfo> (MyEnum.Table.EquipmentTranscendenceInfo); } private set {} }
        public static EquipmentSealInfo EquipmentSealInfo { get { return GetTable<EquipmentSealInfo> (MyEnum.Table.EquipmentSealInfo); } private set {} }
        public static EquipmentSealTypeInfo EquipmentSealTypeInfo { get { return GetTable<EquipmentSealTypeInfo> (MyEnum.Table.EquipmentSealTypeInfo); } private set {} }
        
        public static AttendanceShopPackageInfo AttendanceShopPackageInfo { get { return GetTable<AttendanceShopPackageInfo> (MyEnum.Table.AttendanceShopPackageInfo); } private set {} }
        public static ChallengeQuestPackInfo ChallengeQuestPackInfo { get { return GetTable<ChallengeQuestPackInfo> (MyEnum.Table.ChallengeQuestPackInfo); } private set {} }
        public static ChallengeQuestChapterRewardInfo ChallengeQuestChapterRewardInfo { get { return GetTable<ChallengeQuestChapterRewardInfo> (MyEnum.Table.ChallengeQuestChapterRewardInfo); } private set {} }
        public static ChallengeQuestInfo ChallengeQuestInfo { get { return GetTable<ChallengeQuestInfo> (MyEnum.Table.ChallengeQuestInfo); } private set {} }
        public static MissionEventInfo MissionEventInfo { get { return GetTable<MissionEventInfo> (MyEnum.Table.MissionEventInfo); } private set {} }
        public static JungleTeamInfo JungleTeamInfo { get { return GetTable<JungleTeamInfo> (MyEnum.Table.JungleTeamInfo); } private set {} }
        public static JungleMapInfo JungleMapInfo { get { return GetTable<JungleMapInfo> (MyEnum.Table.JungleMapInfo); } private set {} }
        public static JungleInstantCompleteInfo JungleInstantCompleteInfo { get { return GetTable<JungleInstantCompleteInfo> (MyEnum.Table.JungleInstantCompleteInfo); } private set {} }
        public static ChatMacroInfo ChatMacroInfo { get { return GetTable<ChatMacroInfo> (MyEnum.Table.ChatMacroInfo); } private set {} }
        public static CampaignInfo CampaignInfo { get { return GetTable<CampaignInfo> (MyEnum.Table.CampaignInfo); } private set {} }
        public static PveGameInfo PveGameInfo { get { return GetTable<PveGameInfo> (MyEnum.Table.PveGameInfo); } private set {} }
        public static HeroInfo HeroInfo { get { return GetTable<HeroInfo> (MyEnum.Table.HeroInfo); } private set {} }
        public static HeroEvolveInfo HeroEvolveInfo { get { return GetTable<HeroEvolveInfo> (MyEnum.Table.HeroEvolveInfo); } private set {} }
        public static EquipmentInfo EquipmentInfo { get { return GetTable<EquipmentInfo> (MyEnum.Table.EquipmentInfo); } private set {} }
        public static EquipmentStatInfo EquipmentStatInfo { get { return GetTable<EquipmentStatInfo> (MyEnum.Table.EquipmentStatInfo); } private set {} }
        public static EquipmentSetInfo EquipmentSetInfo { get { return GetTable<EquipmentSetInfo> (MyEnum.Table.EquipmentSetInfo); } private set {} }
        public static EquipmentExpBookInfo EquipmentExpBookInfo { get { return GetTable<EquipmentExpBookInfo> (MyEnum.Table.EquipmentExpBookInfo); } private set {} }
        public static ShopProductInfo ShopProductInfo { get { return GetTable<ShopProductInfo> (MyEnum.Table.ShopProductInfo); } private set {} }
        public static MonthlyShopPackageInfo MonthlyShopPackageInfo { get { return GetTable<MonthlyShopPackageInfo> (MyEnum.Table.MonthlyShopPackageInfo); } private set {} }
        public static SpecialShopProductInfo SpecialShopProductInfo { get { return GetTable<SpecialShopProductInfo> (MyEnum.Table.SpecialShopProductInfo); } private set {} }
        public static CostumeShopProductInfo CostumeShopProductInfo { get { return GetTable<CostumeShopProductInfo> (MyEnum.Table.CostumeShopProductInfo); } private set {} }
        public static UserLevelShopPackageInfo UserLevelShopPackageInfo { get { return GetTable<UserLevelShopPackageInfo> (MyEnum.Table.UserLevelShopPackageInfo); } private set {} }
        public static CostumeInfo CostumeInfo { get { return GetTable<CostumeInfo> (MyEnum.Table.CostumeInfo); } private set {} }
        public static EquipmentOptionInfo EquipmentOptionInfo { get { return GetTable<EquipmentOptionInfo> (MyEnum.Table.EquipmentOptionInfo); } private set {} }
        public static RuneInfo RuneInfo { get { return GetTable<RuneInfo> (MyEnum.Table.RuneInfo); } private set {} }
        public static TranslationString TranslationString { get { return GetTable<TranslationString> (MyEnum.Table.TranslationString); } private set {} }
        public static TranslationStringPackage TranslationStringPackage { get { return GetTable<TranslationStringPackage> (MyEnum.Table.TranslationStringPackage); } private set {} }
        public static NewbieQuestDayRewardInfo NewbieQuestDayRewardInfo { get { return GetTable<NewbieQuestDayRewardInfo> (MyEnum.Table.NewbieQuestDayRewardInfo); } private set {} }
        public static Newbie2QuestDayRewardInfo Newbie2QuestDayRewardInfo { get { return GetTable<Newbie2QuestDayRewardInfo> (MyEnum.Table.Newbie2QuestDayRewardInfo); } private set {} }
        public static RandomBoxPropertyInfo RandomBoxPropertyInfo { get { return GetTable<RandomBoxPropertyInfo> (MyEnum.Table.RandomBoxPropertyInfo); } private set {} }
        public static RandomBoxInfo RandomBoxInfo { get { return GetTable<RandomBoxInfo> (MyEnum.Table.RandomBoxInfo); } private set {} }
        public static SelectBoxProductInfo SelectBoxProductInfo { get { return GetTable<SelectBoxProductInfo> (MyEnum.Table.SelectBoxProductInfo); } private set {} }
        public static SelectBoxInfo SelectBoxInfo { get { return GetTable<SelectBoxInfo> (MyEnum.Table.SelectBoxInfo); } private set {} }

        public static MasterSkillInfo MasterSkillInfo { get { return GetTable<MasterSkillInfo> (MyEnum.Table.MasterSkillInfo); } private set {} }
        public static UserLevelInfo UserLevelInfo { get { return GetTable<UserLevelInfo> (MyEnum.Table.UserLevelInfo); } private set {} }
        public static MagicGemCostInfo MagicGemCostInfo { get { return GetTable<MagicGemCostInfo>(MyEnum.Table.MagicGemCostInfo); } private set { } }
        public static DailyResetInfo DailyResetInfo { get { return GetTable<DailyResetInfo>(MyEnum.Table.DailyResetInfo); } private set { } }
        public static HeroTranscendenceInfo HeroTranscendenceInfo { get { return GetTable<HeroTranscendenceInfo>(MyEnum.Table.HeroTranscendenceInfo); } private set { } }

        public static CashPackageShopGroupInfo CashPackageShopGroupInfo { get { return GetTable<CashPackageShopGroupInfo>(MyEnum.Table.CashPackageShopGroupInfo); } private set { } }
        public static CashPackageShopProductInfo CashPackageShopProductInfo { get { return GetTable<CashPackageShopProductInfo>(MyEnum.Table.CashPackageShopProductInfo); } private set { } }
        public static CashPackageShopEventInfo CashPackageShopEventInfo { get { return GetTable<CashPackageShopEventInfo>(MyEnum.Table.CashPackageShopEventInfo); } private set { } }
        
        public static SummonTempleInfo SummonTempleInfo { get { return GetTable<SummonTempleInfo>(MyEnum.Table.SummonTempleInfo); } private set { } }
        public static SummonTicketInfo SummonTicketInfo { get { return GetTable<SummonTicketInfo>(MyEnum.Table.SummonTicketInfo); } private set {} }
        public static SummonTempleMileageRewardInfo SummonTempleMileageRewardInfo { get { return GetTable<SummonTempleMileageRewardInfo>(MyEnum.Table.SummonTempleMileageRewardInfo); } private set { } }
        public static SummonTempleEquipmentMileageRewardInfo SummonTempleEquipmentMileageRewardInfo { get { return GetTable<SummonTempleEquipmentMileageRewardInfo>(MyEnum.Table.SummonTempleEquipmentMileageRewardInfo); } private set { } }
        
        public static ArenaGradeInfo ArenaGradeInfo { get { return GetTable<ArenaGradeInfo> (MyEnum.Table.ArenaGradeInfo); } private set {} }
        public static CastleGradeInfo CastleGradeInfo{ get { return GetTable<CastleGradeInfo> (MyEnum.Table.CastleGradeInfo); } private set {} }
        public static RampartInfo RampartInfo { get { return GetTable<RampartInfo> (MyEnum.Table.RampartInfo); } private set {} }
        public static RampartBonusEnemyInfo RampartBonusEnemyInfo { get { return GetTable<RampartBonusEnemyInfo> (MyEnum.Table.RampartBonusEnemyInfo); } private set {} }
        public static HeroRebornGroupInfo HeroRebornGroupInfo { get { return GetTable<HeroRebornGroupInfo> (MyEnum.Table.HeroRebornGroupInfo); } private set {} }
        public static TimeRewardInfo TimeRewardInfo { get { return GetTable<TimeRewardInfo> (MyEnum.Table.TimeRewardInfo); } private set {} }
        public static TeamSkillInfo TeamSkillInfo { get { return GetTable<TeamSkillInfo> (MyEnum.Table.TeamSkillInfo); } private set {} }
        public static GoogleLeaderBoardInfo GoogleLeaderBoardInfo { get { return GetTable<GoogleLeaderBoardInfo> (MyEnum.Table.GoogleLeaderBoardInfo); } private set {} }
        public static GoogleAchievementInfo GoogleAchievementInfo { get { return GetTable<GoogleAchievementInfo> (MyEnum.Table.GoogleAchievementInfo); } private set {} }
        public static PveGameGuideInfo PveGameGuideInfo { get { return GetTable<PveGameGuideInfo> (MyEnum.Table.PveGameGuideInfo); } private set {} }
        /// <summary>
        /// Properties typed TableInfoBase request the base class itself, so the instance is built
        /// through the name constructor, for example new TableInfoBase("HeroCollectionSetInfo").
        /// Callers of these properties get only the base API.
        /// </summary>
        public static TableInfoBase HeroCollectionSetInfo { get { return GetTable<TableInfoBase> (MyEnum.Table.HeroCollectionSetInfo); } private set {} }
        
        public static TableInfoBase ShardInfo { get { return GetTable<TableInfoBase> (MyEnum.Table.ShardInfo); } private set {} }
        public static TableInfoBase ShopInfo { get { return GetTable<TableInfoBase> (MyEnum.Table.ShopInfo); } private set {} }
        public static TableInfoBase SpecialShopInfo { get { return GetTable<TableInfoBase> (MyEnum.Table.SpecialShopInfo); } private set {} }
        public static TableInfoBase NewbieQuestInfo { get { return GetTable<TableInfoBase> (MyEnum.Table.NewbieQuestInfo); } private set {} }
        public static TableInfoBase Newbie2QuestInfo { get { return GetTable<TableInfoBase> (MyEnum.Table.Newbie2QuestInfo); } private set {} }
        public static TableInfoBase SkillInfo { get { return GetTable<TableInfoBase> (MyEnum.Table.SkillInfo); } private set {} }
        public static TableInfoBase SkillDirectionInfo { get { return GetTable<TableInfoBase> (MyEnum.Table.SkillDirectionInfo); } private set {} }
        public static TableInfoBase SkillFactorInfo { get { return GetTable<TableInfoBase> (MyEnum.Table.SkillFactorInfo); } private set {} }
        public static TableInfoBase SpecialQuestInfo { get { return GetTable<TableInfoBase> (MyEnum.Table.SpecialQuestInfo); } private set {} }
        public static TableInfoBase CheatShortcutInfo { get { return GetTable<TableInfoBase> (MyEnum.Table.CheatShortcutInfo); } private set {} }
        public static TableInfoBase HeroDirectionInfo { get { return GetTable<TableInfoBase> (MyEnum.Table.HeroDirectionInfo); } private set {} }
        public static TableInfoBase HeroModelInfo { get { return GetTable<TableInfoBase> (MyEnum.Table.HeroModelInfo); } private set {} }
        public static TableInfoBase HeroManageTabInfo { get { return GetTable<TableInfoBase> (MyEnum.Table.HeroManageTabInfo); } private set {} }
        public static TableInfoBase GameOptionInfo { get { return GetTable<TableInfoBase> (MyEnum.Table.GameOptionInfo); } private set {} }
        /// <summary>
        /// GameRoomInfo and TimeRiftInfo sit among the base-typed entries but request their own
        /// classes, so they take the parameterless branch in GetTable.
        /// </summary>
        public static GameRoomInfo GameRoomInfo { get { return GetTable<GameRoomInfo> (MyEnum.Table.GameRoomInfo); } private set {} }
        public static TimeRiftInfo TimeRiftInfo { get { return GetTable<TimeRiftInfo>(MyEnum.Table.TimeRiftInfo); } private set { } }
        public static TableInfoBase BuffInfo { get { return GetTable<TableInfoBase> (MyEnum.Table.BuffInfo); } private set {} }
        public static TableInfoBase BuffDirectionInfo { get { return GetTable<TableInfoBase> (MyEnum.Table.BuffDirectionInfo); } private set {} }
        public static TableInfoBase BgmInfo { get { return GetTable<TableInfoBase> (MyEnum.Table.BgmInfo); } private set {} }
        public static TableInfoBase HelpInfo { get { return GetTable<TableInfoBase> (MyEnum.Table.HelpInfo); } private set {} }
        public static TableInfoBase StoryInfo { get { return GetTable<TableInfoBase> (MyEnum.Table.StoryInfo); } private set {} }
        public static TableInfoBase RampartEnemyInfo { get { return GetTable<TableInfoBase> (MyEnum.Table.RampartEnemyInfo); } private set {} }
        public static TableInfoBase MenuConfigInfo { get { return GetTable<TableInfoBase> (MyEnum.Table.MenuConfigInfo); } private set {} }
        public static TableInfoBase PropertyInfo { get { return GetTable<TableInfoBase> (MyEnum.Table.PropertyInfo); } private set {} }
        public static ParcelPackageInfo ParcelPackageInfo { get { return GetTable<ParcelPackageInfo>(MyEnum.Table.ParcelPackageInfo); } private set { } }
        public static ArenaDailyParticipationRewardInfo ArenaDailyParticipationRewardInfo { get { return GetTable<ArenaDailyParticipationRewardInfo> (MyEnum.Table.ArenaDailyParticipationRewardInfo); } private set {} }
        public static CastleDailyParticipationRewardInfo CastleDailyParticipationRewardInfo { get { return GetTable<CastleDailyParticipationRewardInfo>(MyEnum.Table.CastleDailyParticipationRewardInfo); } private set { } }
        public static TableInfoBase GuildWarSpotInfo { get { return GetTable<TableInfoBase>(MyEnum.Table.GuildWarSpotInfo); } private set { } }
        public static GuildWarSpotTypeInfo GuildWarSpotTypeInfo { get { return GetTable<GuildWarSpotTypeInfo>(MyEnum.Table.GuildWarSpotTypeInfo); } private set { } }
        public static TableInfoBase GuildWarGradeInfo { get { return GetTable<TableInfoBase>(MyEnum.Table.GuildWarGradeInfo); } private set { } }
        public static TableInfoBase GuildWarSpellScrollInfo { get { return GetTable<TableInfoBase>(MyEnum.Table.GuildWarSpellScrollInfo); } private set { } }
        public static TableInfoBase GuildWarSpellScrollDropInfo { get { return GetTable<TableInfoBase>(MyEnum.Table.GuildWarSpellScrollDropInfo); } private set { } }
        public static TableInfoBase GuildWarMessageInfo { get { return GetTable<TableInfoBase>(MyEnum.Table.GuildWarMessageInfo); } private set { } }
        public static EpisodeInfo EpisodeInfo { get { return GetTable<EpisodeInfo>(MyEnum.Table.EpisodeInfo); } private set { } }
        public static EpisodeDifficultyInfo EpisodeDifficultyInfo { get { return GetTable<EpisodeDifficultyInfo>(MyEnum.Table.EpisodeDifficultyInfo); } private set { } }
        public static EpisodePointRewardInfo EpisodePointRewardInfo { get { return GetTable<EpisodePointRewardInfo>(MyEnum.Table.EpisodePointRewardInfo); } private set { } }
        public static EventShopInfo EventShopInfo { get { return GetTable<EventShopInfo>(MyEnum.Table.EventShopInfo); } private set { } }
        public static EventShopProductInfo EventShopProductInfo { get { return GetTable<EventShopProductInfo>(MyEnum.Table.EventShopProductInfo); } private set { } }
        public static RandomArenaConfigInfo RandomArenaConfigInfo { get { return GetTable<RandomArenaConfigInfo>(MyEnum.Table.RandomArenaConfigInfo); } private set { } }
        
        /// <summary>
        /// GameConfigInfo and HeroConfigInfo are requested with their own types, so they are built
        /// with no arguments, unlike the entries requested as ConfigInfoBase below.
        /// </summary>
        public static GameConfigInfo GameConfigInfo { get { return GetTable<GameConfigInfo> (MyEnum.Table.GameConfigInfo); } private set {} }
        /// <summary>
        /// Requested as ConfigInfoBase exactly, so it is constructed as new
        /// ConfigInfoBase("UserConfigInfo"). GuildConfigInfo, GuildWarConfigInfo and
        /// SystemConfigInfo follow the same path with their own enum names.
        /// </summary>
        public static ConfigInfoBase UserConfigInfo { get { return GetTable<ConfigInfoBase> (MyEnum.Table.UserConfigInfo); } private set {} }
        public static ConfigInfoBase GuildConfigInfo { get { return GetTable<ConfigInfoBase> (MyEnum.Table.GuildConfigInfo); } private set {} }
        public static ConfigInfoBase GuildWarConfigInfo { get { return GetTable<ConfigInfoBase> (MyEnum.Table.GuildWarConfigInfo); } private set {} }
        public static HeroConfigInfo HeroConfigInfo { get { return GetTable<HeroConfigInfo> (MyEnum.Table.HeroConfigInfo); } private set {} }
        public static ConfigInfoBase SystemConfigInfo { get { return GetTable<ConfigInfoBase> (MyEnum.Table.SystemConfigInfo); } private set {} }

        /// <summary>
        /// Each JobEventInfo-style entry is base-typed, while its neighbour JobInfo has its own
        /// class; the WorldJob pair below is split the same way.
        /// </summary>
        public static TableInfoBase JobEventInfo { get { return GetTable<TableInfoBase>(MyEnum.Table.JobEventInfo); } private set { } }
        public static JobInfo JobInfo { get { return GetTable<JobInfo>(MyEnum.Table.JobInfo); } private set { } }

        public static TableInfoBase WorldJobEventInfo { get { return GetTable<TableInfoBase>(MyEnum.Table.WorldJobEventInfo); } private set { } }
        public static WorldJobInfo WorldJobInfo { get { return GetTable<WorldJobInfo>(MyEnum.Table.WorldJobInfo); } private set { } }

        public static TableInfoBase CombinationSystemInfo { get { return GetTable<TableInfoBase>(MyEnum.Table.CombinationSystemInfo); } private set { } }

        public static CustomRewardInfo CustomRewardInfo { get { return GetTable<CustomRewardInfo>(MyEnum.Table.CustomRewardInfo); } private set { } }
        public static TutorialResourceInfo TutorialResourceInfo { get { return GetTable<TutorialResourceInfo>(MyEnum.Table.TutorialResourceInfo); } private set { } }

        /// <summary>
        /// Forces chosen tables into the cache ahead of use by reading their properties. The local
        /// variable only receives each result so that the getter runs. Adding a line here moves
        /// that table's construction from its first use to the moment this method is called.
        /// </summary>
        public static void CachingTables()
        {
            TableInfoBase cachedTable = null;

            // 자주 쓰는 테이블이라 Hard 캐싱
            cachedTable = Tables.SkillDirectionInfo;
            // A property read builds the table only if it is not cached yet, so calling this
            // method again costs just one dictionary lookup per line.
            cachedTable = Tables.RandomBoxInfo;
        }

        /// <summary>
        /// Measures managed heap growth from parsing 250 copies of each of two fixed JSON records
        /// with SimpleJSON, then logs three readings in megabytes. It reads no tables and leaves
        /// the cache unchanged.
        /// </summary>
        public static void DebugTableMemorySizejks()
        {
            // GetTotalMemory(true) runs a collection before reporting, so the reading counts
            // reachable objects. Dividing by 1024 twice converts bytes to MB; for example,
            // 52,428,800 bytes becomes 50.0.
            var preMem = System.GC.GetTotalMemory(true) / 1024f / 1024f;

            SimpleJSON.JSONArray arr = new SimpleJSON.JSONArray();
            // i runs from 1 to 250 inclusive, so 250 nodes are parsed. The same literal is parsed
            // on every pass, which produces 250 separate node trees.
            for (int i = 1; i <= 250; i++)
            {
                var str = SimpleJSON.JSON.Parse("{\"Nickname\":\"tester01\",\"Index\":\"Kali_Default\",\"Protected\":false,\"Runes\":[{\"SlotType\":\"Gold\",\"Index\":\"\"},{\"SlotType\":\"White\",\"Index\":\"\"},{\"SlotType\":\"Gold\",\"Index\":\"\"}],\"EquipmentIds\":[\"\",\"\",\"\",\"\",\"\",\"\"],\"CostumeId\":\"\",\"SkillReinforcementBonusProbabilities\":[0,0,0],\"SkillLevels\":[1,1,1],\"Exp\":0,\"Level\":1,\"UsedTranscendenceGrade\":0,\"MaxTranscendenceGradeRewarded\":false,\"TranscendenceGrade\":0,\"TranscendencePoint\":0,\"PromotionGrade\":0,\"EvolveGrade\":2,\"InventoryNumber\":1,\"Id\":\"5a7181b4607ec7628aea1f9a\",\"Count\":1}");
                // Adding each node to arr keeps it referenced through the array instead of leaving
                // it as garbage after the loop pass.
                arr.Add(str);
            }
            // postMem minus preMem is the growth attributed to the first batch.
            var postMem = System.GC.GetTotalMemory(true) / 1024f / 1024f;

            SimpleJSON.JSONArray earr = new SimpleJSON.JSONArray();
            // The second batch parses a different record into earr, so postEMem minus postMem
            // gives that batch's share.
            for (int i = 1; i <= 250; i++)
            {
                var str = SimpleJSON.JSON.Parse("{\"Nickname\":\"tester01\",\"Index\":\"SinisterBlade\",\"CreatedAt\":\"2018-01-16T02:05:14.276Z\",\"Protected\":false,\"Options\":[{\"Index\":\"Weapon3_Hp\",\"Value\":155}],\"Exp\":0,\"Level\":1,\"InventoryNumber\":1,\"Id\":\"5a5d5dda2e28442c5ba8904d\",\"Count\":1}");
                earr.Add(str);
            }
            var postEMem = System.GC.GetTotalMemory(true) / 1024f / 1024f;
            // The log holds raw readings, not differences. For example, readings of 40, 41.2 and
            // 41.7 mean about 1.2 MB for the first batch and 0.5 MB for the second.
            Debug.Log("DebugTableMemorySizejks 1:" + preMem.ToString() + ",2:" + postMem.ToString() + ",3" + postEMem.ToString());
        }

        /// <summary>
        /// Loads the listed tables one at a time, records how much the managed heap grew around
        /// each load, then logs the entries in ascending order followed by a total. A table that
        /// was already cached shows close to zero, because its property read is only a lookup.
        /// Meaningful sizes therefore need a cold or cleared cache, for example right after
        /// ClearAllCachedTable.
        /// </summary>
        public static void DebugTableMemorySize()
        {
            // Receives each property's value only so the getter runs, and is overwritten at every
            // step.
            TableInfoBase cachedTable = null;

            // Keys are display names written by hand and are separate from the enum. Add throws
            // ArgumentException on a repeated name, so each new entry needs a unique string.
            var allMem = new Dictionary<string, float>();
            // Baseline for the first table. After each Add the baseline is read again, so each
            // delta covers a single table.
            var preMem = System.GC.GetTotalMemory(true) / 1024f / 1024f;
            // This read builds JungleTeamInfo only if it is not cached yet; otherwise the next
            // delta is near zero.
            cachedTable = Tables.JungleTeamInfo;
            // A delta is the heap after the load minus the baseline, in MB. For example, 120.0
            // before and 123.5 after records 3.5.
            allMem.Add("JungleTeamInfo", System.GC.GetTotalMemory(true) / 1024f / 1024f -preMem);
             // Reading the baseline after the Add keeps any growth of allMem itself out of the
             // next table's delta.
             preMem = System.GC.GetTotalMemory(true) / 1024f / 1024f;
            cachedTable = Tables.JungleMapInfo;
            allMem.Add("JungleMapInfo", System.GC.GetTotalMemory(true) / 1024f / 1024f - preMem);
           preMem = System.GC.GetTotalMemory(true) / 1024f / 1024f;
            cachedTable = Tables.JungleInstantCompleteInfo;
            allMem.Add("JungleInstantCompleteInfo", System.GC.GetTotalMemory(true) / 1024f / 1024f - preMem);
           preMem = System.GC.GetTotalMemory(true) / 1024f / 1024f;
            cachedTable = Tables.CampaignInfo;
            allMem.Add("CampaignInfo", System.GC.GetTotalMemory(true) / 1024f / 1024f - preMem);
           preMem = System.GC.GetTotalMemory(true) / 1024f / 1024f;
            cachedTable = Tables.PveGameInfo;
            allMem.Add("PveGameInfo", System.GC.GetTotalMemory(true) / 1024f / 1024f - preMem);
           preMem = System.GC.GetTotalMemory(true) / 1024f / 1024f;
            cachedTable = Tables.HeroInfo;
            allMem.Add("HeroInfo", System.GC.GetTotalMemory(true) / 1024f / 1024f - preMem);
           preMem = System.GC.GetTotalMemory(true) / 1024f / 1024f;
            cachedTable = Tables.HeroEvolveInfo;
            allMem.Add("HeroEvolveInfo", System.GC.GetTotalMemory(true) / 1024f / 1024f - preMem);
           preMem = System.GC.GetTotalMemory(true) / 1024f / 1024f;
            cachedTable = Tables.EquipmentInfo;
            allMem.Add("EquipmentInfo", System.GC.GetTotalMemory(true) / 1024f / 1024f - preMem);
           preMem = System.GC.GetTotalMemory(true) / 1024f / 1024f;
            cachedTable = Tables.EquipmentStatInfo;
            allMem.Add("EquipmentStatInfo", System.GC.GetTotalMemory(true) / 1024f / 1024f - preMem);
           preMem = System.GC.GetTotalMemory(true) / 1024f / 1024f;
            cachedTable = Tables.EquipmentSetInfo;
            allMem.Add("EquipmentSetInfo", System.GC.GetTotalMemory(true) / 1024f / 1024f - preMem);
           preMem = System.GC.GetTotalMemory(true) / 1024f / 1024f;
            cachedTable = Tables.ShopProductInfo;
            allMem.Add("ShopProductInfo", System.GC.GetTotalMemory(true) / 1024f / 1024f - preMem);
           preMem = System.GC.GetTotalMemory(true) / 1024f / 1024f;
            cachedTable = Tables.MonthlyShopPackageInfo;
            allMem.Add("MonthlyShopPackageInfo", System.GC.GetTotalMemory(true) / 1024f / 1024f - preMem);
           preMem = System.GC.GetTotalMemory(true) / 1024f / 1024f;
            cachedTable = Tables.SpecialShopProductInfo;
            allMem.Add("SpecialShopProductInfo", System.GC.GetTotalMemory(true) / 1024f / 1024f - preMem);
           preMem = System.GC.GetTotalMemory(true) / 1024f / 1024f;
            cachedTable = Tables.CostumeShopProductInfo;
            allMem.Add("CostumeShopProductInfo", System.GC.GetTotalMemory(true) / 1024f / 1024f - preMem);
           preMem = System.GC.GetTotalMemory(true) / 1024f / 1024f;
            cachedTable = Tables.UserLevelShopPackageInfo;
            allMem.Add("UserLevelShopPackageInfo", System.GC.GetTotalMemory(true) / 1024f / 1024f - preMem);
           preMem = System.GC.GetTotalMemory(true) / 1024f / 1024f;
            cachedTable = Tables.CostumeInfo;
            allMem.Add("CostumeInfo", System.GC.GetTotalMemory(true) / 1024f / 1024f - preMem);
           preMem = System.GC.GetTotalMemory(true) / 1024f / 1024f;
            cachedTable = Tables.EquipmentOptionInfo;
            allMem.Add("EquipmentOptionInfo", System.GC.GetTotalMemory(true) / 1024f / 1024f - preMem);
           preMem = System.GC.GetTotalMemory(true) / 1024f / 1024f;
            cachedTable = Tables.RuneInfo;
            allMem.Add("RuneInfo", System.GC.GetTotalMemory(true) / 1024f / 1024f - preMem);
           preMem = System.GC.GetTotalMemory(true) / 1024f / 1024f;
            cachedTable = Tables.TranslationString;
            allMem.Add("TranslationString", System.GC.GetTotalMemory(true) / 1024f / 1024f - preMem);
           preMem = System.GC.GetTotalMemory(true) / 1024f / 1024f;
            cachedTable = Tables.TranslationStringPackage;
            allMem.Add("TranslationStringPackage", System.GC.GetTotalMemory(true) / 1024f / 1024f - preMem);
           preMem = System.GC.GetTotalMemory(true) / 1024f / 1024f;
            cachedTable = Tables.NewbieQuestDayRewardInfo;
            allMem.Add("NewbieQuestDayRewardInfo", System.GC.GetTotalMemory(true) / 1024f / 1024f - preMem);
           preMem = System.GC.GetTotalMemory(true) / 1024f / 1024f;
            cachedTable = Tables.Newbie2QuestDayRewardInfo;
            allMem.Add("Newbie2QuestDayRewardInfo", System.GC.GetTotalMemory(true) / 1024f / 1024f - preMem);
           preMem = System.GC.GetTotalMemory(true) / 1024f / 1024f;
            // RandomBoxInfo is one of the two tables CachingTables preloads, so if that method ran
            // earlier this entry measures only a lookup.
            cachedTable = Tables.RandomBoxInfo;
            allMem.Add("RandomBoxInfo", System.GC.GetTotalMemory(true) / 1024f / 1024f - preMem);
           preMem = System.GC.GetTotalMemory(true) / 1024f / 1024f;
            cachedTable = Tables.RandomBoxPropertyInfo;
            allMem.Add("RandomBoxPropertyInfo", System.GC.GetTotalMemory(true) / 1024f / 1024f - preMem);
           preMem = System.GC.GetTotalMemory(true) / 1024f / 1024f;
            cachedTable = Tables.SelectBoxInfo;
            allMem.Add("SelectBoxInfo", System.GC.GetTotalMemory(true) / 1024f / 1024f - preMem);
           preMem = System.GC.GetTotalMemory(true) / 1024f / 1024f;
            cachedTable = Tables.SelectBoxProductInfo;
            allMem.Add("SelectBoxProductInfo", System.GC.GetTotalMemory(true) / 1024f / 1024f - preMem);
           preMem = System.GC.GetTotalMemory(true) / 1024f / 1024f;
            // ShardInfo is built as the plain base class from its enum name. Its delta includes
            // that object and whatever it keeps referenced.
            cachedTable = Tables.ShardInfo;
            allMem.Add("ShardInfo", System.GC.GetTotalMemory(true) / 1024f / 1024f - preMem);
           preMem = System.GC.GetTotalMemory(true) / 1024f / 1024f;
            cachedTable = Tables.MasterSkillInfo;
            allMem.Add("MasterSkillInfo", System.GC.GetTotalMemory(true) / 1024f / 1024f - preMem);
           preMem = System.GC.GetTotalMemory(true) / 1024f / 1024f;
            cachedTable = Tables.UserLevelInfo;
            allMem.Add("UserLevelInfo", System.GC.GetTotalMemory(true) / 1024f / 1024f - preMem);
           preMem = System.GC.GetTotalMemory(true) / 1024f / 1024f;
            cachedTable = Tables.MagicGemCostInfo;
            allMem.Add("MagicGemCostInfo", System.GC.GetTotalMemory(true) / 1024f / 1024f - preMem);
           preMem = System.GC.GetTotalMemory(true) / 1024f / 1024f;
            cachedTable = Tables.DailyResetInfo;
            allMem.Add("DailyResetInfo", System.GC.GetTotalMemory(true) / 1024f / 1024f - preMem);
           preMem = System.GC.GetTotalMemory(true) / 1024f / 1024f;
            cachedTable = Tables.HeroTranscendenceInfo;
            allMem.Add("HeroTranscendenceInfo", System.GC.GetTotalMemory(true) / 1024f / 1024f - preMem);
           preMem = System.GC.GetTotalMemory(true) / 1024f / 1024f;
            
            // The CashPackageShop entries are read in a different order from the property list;
            // each delta still covers just the one read between two baselines.
            cachedTable = Tables.CashPackageShopGroupInfo;
            allMem.Add("CashPackageShopGroupInfo", System.GC.GetTotalMemory(true) / 1024f / 1024f - preMem);
           preMem = System.GC.GetTotalMemory(true) / 1024f / 1024f;
            cachedTable = Tables.CashPackageShopEventInfo;
            allMem.Add("CashPackageShopEventInfo", System.GC.GetTotalMemory(true) / 1024f / 1024f - preMem);
           preMem = System.GC.GetTotalMemory(true) / 1024f / 1024f;
            cachedTable = Tables.CashPackageShopProductInfo;
            allMem.Add("CashPackageShopProductInfo", System.GC.GetTotalMemory(true) / 1024f / 1024f - preMem);
           preMem = System.GC.GetTotalMemory(true) / 1024f / 1024f;
            cachedTable = Tables.SummonTicketInfo;
            allMem.Add("SummonTicketInfo", System.GC.GetTotalMemory(true) / 1024f / 1024f - preMem);
           preMem = System.GC.GetTotalMemory(true) / 1024f / 1024f;
            cachedTable = Tables.SummonTempleInfo;
            allMem.Add("SummonTempleInfo", System.GC.GetTotalMemory(true) / 1024f / 1024f - preMem);
           preMem = System.GC.GetTotalMemory(true) / 1024f / 1024f;
            cachedTable = Tables.SummonTempleMileageRewardInfo;
            allMem.Add("SummonTempleMileageRewardInfo", System.GC.GetTotalMemory(true) / 1024f / 1024f - preMem);
           preMem = System.GC.GetTotalMemory(true) / 1024f / 1024f;
            cachedTable = Tables.SummonTempleEquipmentMileageRewardInfo;
            allMem.Add("SummonTempleEquipmentMileageRewardInfo", System.GC.GetTotalMemory(true) / 1024f / 1024f - preMem);
           preMem = System.GC.GetTotalMemory(true) / 1024f / 1024f;
            // ArenaGradeInfo and the entries after it follow the same baseline, read, delta
            // pattern as above.
            cachedTable = Tables.ArenaGradeInfo;
            allMem.Add("ArenaGradeInfo", System.GC.GetTotalMemory(true) / 1024f / 1024f - preMem);
           preMem = System.GC.GetTotalMemory(true) / 1024f / 1024f;
            cachedTable = Tables.CastleGradeInfo;
            allMem.Add("CastleGradeInfo", System.GC.GetTotalMemory(true) / 1024f / 1024f - preMem);
           preMem = System.GC.GetTotalMemory(true) / 1024f / 1024f;
            cachedTable = Tables.RampartInfo;
            allMem.Add("RampartInfo", System.GC.GetTotalMemory(true) / 1024f / 1024f - preMem);
           preMem = System.GC.GetTotalMemory(true) / 1024f / 1024f;
            cachedTable = Tables.RampartBonusEnemyInfo;
            allMem.Add("RampartBonusEnemyInfo", System.GC.GetTotalMemory(true) / 1024f / 1024f - preMem);
           preMem = System.GC.GetTotalMemory(true) / 1024f / 1024f;
            cachedTable = Tables.HeroRebornGroupInfo;
            allMem.Add("HeroRebornGroupInfo", System.GC.GetTotalMemory(true) / 1024f / 1024f - preMem);
           preMem = System.GC.GetTotalMemory(true) / 1024f / 1024f;
            cachedTable = Tables.GoogleLeaderBoardInfo;
            allMem.Add("GoogleLeaderBoardInfo", System.GC.GetTotalMemory(true) / 1024f / 1024f - preMem);
           preMem = System.GC.GetTotalMemory(true) / 1024f / 1024f;
            cachedTable = Tables.GoogleAchievementInfo;
            allMem.Add("GoogleAchievementInfo", System.GC.GetTotalMemory(true) / 1024f / 1024f - preMem);
           preMem = System.GC.GetTotalMemory(true) / 1024f / 1024f;
            cachedTable = Tables.PveGameGuideInfo;
            allMem.Add("PveGameGuideInfo", System.GC.GetTotalMemory(true) / 1024f / 1024f - preMem);
           preMem = System.GC.GetTotalMemory(true) / 1024f / 1024f;
            cachedTable = Tables.HeroCollectionSetInfo;
            allMem.Add("HeroCollectionSetInfo", System.GC.GetTotalMemory(true) / 1024f / 1024f - preMem);
           preMem = System.GC.GetTotalMemory(true) / 1024f / 1024f;
            cachedTable = Tables.ShopInfo;
            allMem.Add("ShopInfo", System.GC.GetTotalMemory(true) / 1024f / 1024f - preMem);
           preMem = System.GC.GetTotalMemory(true) / 1024f / 1024f;
            cachedTable = Tables.SpecialShopInfo;
            allMem.Add("SpecialShopInfo", System.GC.GetTotalMemory(true) / 1024f / 1024f - preMem);
           preMem = System.GC.GetTotalMemory(true) / 1024f / 1024f;
            cachedTable = Tables.NewbieQuestInfo;
            allMem.Add("NewbieQuestInfo", System.GC.GetTotalMemory(true) / 1024f / 1024f - preMem);
           preMem = System.GC.GetTotalMemory(true) / 1024f / 1024f;
            cachedTable = Tables.Newbie2QuestInfo;
            allMem.Add("Newbie2QuestInfo", System.GC.GetTotalMemory(true) / 1024f / 1024f - preMem);
           preMem = System.GC.GetTotalMemory(true) / 1024f / 1024f;
            cachedTable = Tables.SkillInfo;
            allMem.Add("SkillInfo", System.GC.GetTotalMemory(true) / 1024f / 1024f - preMem);
           preMem = System.GC.GetTotalMemory(true) / 1024f / 1024f;
            // SkillDirectionInfo is the other table CachingTables preloads, so it can read near
            // zero here for the same reason as RandomBoxInfo.
            cachedTable = Tables.SkillDirectionInfo;
            allMem.Add("SkillDirectionInfo", System.GC.GetTotalMemory(true) / 1024f / 1024f - preMem);
           preMem = System.GC.GetTotalMemory(true) / 1024f / 1024f;
            cachedTable = Tables.SkillFactorInfo;
            allMem.Add("SkillFactorInfo", System.GC.GetTotalMemory(true) / 1024f / 1024f - preMem);
           preMem = System.GC.GetTotalMemory(true) / 1024f / 1024f;
            cachedTable = Tables.SpecialQuestInfo;
            allMem.Add("SpecialQuestInfo", System.GC.GetTotalMemory(true) / 1024f / 1024f - preMem);
           preMem = System.GC.GetTotalMemory(true) / 1024f / 1024f;
            cachedTable = Tables.CheatShortcutInfo;
            allMem.Add("CheatShortcutInfo", System.GC.GetTotalMemory(true) / 1024f / 1024f - preMem);
           preMem = System.GC.GetTotalMemory(true) / 1024f / 1024f;
            cachedTable = Tables.HeroDirectionInfo;
            allMem.Add("HeroDirectionInfo", System.GC.GetTotalMemory(true) / 1024f / 1024f - preMem);
           preMem = System.GC.GetTotalMemory(true) / 1024f / 1024f;
            cachedTable = Tables.HeroModelInfo;
            allMem.Add("HeroModelInfo", System.GC.GetTotalMemory(true) / 1024f / 1024f - preMem);
           preMem = System.GC.GetTotalMemory(true) / 1024f / 1024f;
            cachedTable = Tables.HeroManageTabInfo;
            allMem.Add("HeroManageTabInfo", System.GC.GetTotalMemory(true) / 1024f / 1024f - preMem);
           preMem = System.GC.GetTotalMemory(true) / 1024f / 1024f;
            cachedTable = Tables.GameOptionInfo;
            allMem.Add("GameOptionInfo", System.GC.GetTotalMemory(true) / 1024f / 1024f - preMem);
           preMem = System.GC.GetTotalMemory(true) / 1024f / 1024f;
            // GameRoomInfo is a typed table mixed into the base-typed block. Its delta counts the
            // instance built with no arguments.
            cachedTable = Tables.GameRoomInfo;
            allMem.Add("GameRoomInfo", System.GC.GetTotalMemory(true) / 1024f / 1024f - preMem);
           preMem = System.GC.GetTotalMemory(true) / 1024f / 1024f;
            cachedTable = Tables.TimeRiftInfo;
            allMem.Add("TimeRiftInfo", System.GC.GetTotalMemory(true) / 1024f / 1024f - preMem);
           preMem = System.GC.GetTotalMemory(true) / 1024f / 1024f;
            cachedTable = Tables.BuffInfo;
            allMem.Add("BuffInfo", System.GC.GetTotalMemory(true) / 1024f / 1024f - preMem);
           preMem = System.GC.GetTotalMemory(true) / 1024f / 1024f;
            cachedTable = Tables.BuffDirectionInfo;
            allMem.Add("BuffDirectionInfo", System.GC.GetTotalMemory(true) / 1024f / 1024f - preMem);
           preMem = System.GC.GetTotalMemory(true) / 1024f / 1024f;
            cachedTable = Tables.BgmInfo;
            allMem.Add("BgmInfo", System.GC.GetTotalMemory(true) / 1024f / 1024f - preMem);
           preMem = System.GC.GetTotalMemory(true) / 1024f / 1024f;
            cachedTable = Tables.HelpInfo;
            allMem.Add("HelpInfo", System.GC.GetTotalMemory(true) / 1024f / 1024f - preMem);
           preMem = System.GC.GetTotalMemory(true) / 1024f / 1024f;
            cachedTable = Tables.StoryInfo;
            allMem.Add("StoryInfo", System.GC.GetTotalMemory(true) / 1024f / 1024f - preMem);
           preMem = System.GC.GetTotalMemory(true) / 1024f / 1024f;
            cachedTable = Tables.RampartEnemyInfo;
            allMem.Add("RampartEnemyInfo", System.GC.GetTotalMemory(true) / 1024f / 1024f - preMem);
           preMem = System.GC.GetTotalMemory(true) / 1024f / 1024f;
            cachedTable = Tables.MenuConfigInfo;
            allMem.Add("MenuConfigInfo", System.GC.GetTotalMemory(true) / 1024f / 1024f - preMem);
           preMem = System.GC.GetTotalMemory(true) / 1024f / 1024f;
            cachedTable = Tables.PropertyInfo;
            allMem.Add("PropertyInfo", System.GC.GetTotalMemory(true) / 1024f / 1024f - preMem);
           preMem = System.GC.GetTotalMemory(true) / 1024f / 1024f;
            cachedTable = Tables.ParcelPackageInfo;
            allMem.Add("ParcelPackageInfo", System.GC.GetTotalMemory(true) / 1024f / 1024f - preMem);
           preMem = System.GC.GetTotalMemory(true) / 1024f / 1024f;
            cachedTable = Tables.ArenaDailyParticipationRewardInfo;
            allMem.Add("ArenaDailyParticipationRewardInfo", System.GC.GetTotalMemory(true) / 1024f / 1024f - preMem);
           preMem = System.GC.GetTotalMemory(true) / 1024f / 1024f;
            cachedTable = Tables.CastleDailyParticipationRewardInfo;
            allMem.Add("CastleDailyParticipationRewardInfo", System.GC.GetTotalMemory(true) / 1024f / 1024f - preMem);
           preMem = System.GC.GetTotalMemory(true) / 1024f / 1024f;
            cachedTable = Tables.RandomArenaConfigInfo;
            allMem.Add("RandomArenaConfigInfo", System.GC.GetTotalMemory(true) / 1024f / 1024f - preMem);
           preMem = System.GC.GetTotalMemory(true) / 1024f / 1024f;
            cachedTable = Tables.GameConfigInfo;
            allMem.Add("GameConfigInfo", System.GC.GetTotalMemory(true) / 1024f / 1024f - preMem);
           preMem = System.GC.GetTotalMemory(true) / 1024f / 1024f;
            // UserConfigInfo is the first config entry measured. It is built as ConfigInfoBase
            // with its enum name as the argument.
            cachedTable = Tables.UserConfigInfo;
            allMem.Add("UserConfigInfo", System.GC.GetTotalMemory(true) / 1024f / 1024f - preMem);
            preMem = System.GC.GetTotalMemory(true) / 1024f / 1024f;
            cachedTable = Tables.GuildConfigInfo;
            preMem = System.GC.GetTotalMemory(true) / 1024f / 1024f;
            allMem.Add("GuildConfigInfo", System.GC.GetTotalMemory(true) / 1024f / 1024f - preMem);
            cachedTable = Tables.HeroConfigInfo;
            preMem = System.GC.GetTotalMemory(true) / 1024f / 1024f;
            allMem.Add("HeroConfigInfo", System.GC.GetTotalMemory(true) / 1024f / 1024f - preMem);
            cachedTable = Tables.SystemConfigInfo;
            preMem = System.GC.GetTotalMemory(true) / 1024f / 1024f;
            allMem.Add("SystemConfigInfo", System.GC.GetTotalMemory(true) / 1024f / 1024f - preMem);
            cachedTable = Tables.CombinationSystemInfo;
            preMem = System.GC.GetTotalMemory(true) / 1024f / 1024f;
            allMem.Add("CombinationSystemInfo", System.GC.GetTotalMemory(true) / 1024f / 1024f - preMem);
           // OrderBy sorts the entries by delta, smallest first, and ToDictionary rebuilds the map
           // from that sorted sequence. The loop below enumerates the rebuilt map.
           allMem = allMem.OrderBy(kvp => kvp.Value).ToDictionary(kvp => kvp.Key, kvp => kvp.Value);
            // Sum of all recorded deltas in MB. Tables that were already cached add almost
            // nothing, so the total reflects mainly what this call loaded.
            float total = 0;
            foreach (KeyValuePair<string, float> kvp in allMem)
            {
                // One line per table: the name, then its delta in MB.
                Debug.Log(kvp.Key + " : " + kvp.Value);
                total += kvp.Value;
            }
            Debug.Log("Total : " + total);
        }

        /// <summary>
        /// Drops one entry, so the next read of that table's property builds a new instance. Remove
        /// does nothing if the key is not cached. References already handed out still point to the
        /// old instance, and code holding them keeps reading it.
        /// </summary>
        public static void ClearSpecificCachedTable(MyEnum.Table table)
        {
            _cachedTables.Remove(table);
        }

        /// <summary>
        /// Clears the cache except for keys listed in ConstVar.NotClearingTablesFromCache, which
        /// keep their existing instances. Listed keys that were never cached are skipped, not
        /// loaded.
        /// </summary>
        public static void ClearPartlyCachedTable()
        {
            // Survivors are set aside first because nothing in the dictionary survives Clear. For
            // example, with three cached tables of which one is listed, the copy holds one, Clear
            // empties all three, and the one is added back.
            var remainTable = new Dictionary<MyEnum.Table, TableInfoBase>();
            for (int i = 0; i < ConstVar.NotClearingTablesFromCache.Length; i++)
            {
                var table = ConstVar.NotClearingTablesFromCache[i];
                // Only cached keys are copied, so a listed key that is absent stays absent and
                // this method never builds a table.
                if (_cachedTables.ContainsKey(table))
                {
                    // The indexer is used rather than Add, so a key listed twice in the constant
                    // array simply overwrites itself instead of throwing.
                    remainTable[table] = _cachedTables[table];
                }
            }

            // Clear empties the same dictionary object, so the static field still refers to it.
            _cachedTables.Clear();

            foreach (var pair in remainTable)
            {
                // Add cannot collide here, because the dictionary was just emptied and the keys in
                // remainTable are unique.
                _cachedTables.Add(pair.Key, pair.Value);
            }
        }

        /// <summary>
        /// Empties the whole cache, including the tables ClearPartlyCachedTable would keep. Each
        /// table is rebuilt on its next property read, and until then the non-generic GetTable
        /// returns null for every key.
        /// </summary>
        public static void ClearAllCachedTable()
        {
            _cachedTables.Clear();
        }
    }
}
