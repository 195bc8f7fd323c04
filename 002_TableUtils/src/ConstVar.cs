using System;
using System.Collections.Generic;
using System.Linq;
using SimpleJSON;
using UnityEngine;
using MyEnum;

public static class ConstVar
{
    public enum AUTHHOST { Dev, QA, Live }
    public enum STORE { GooglePlay, AppStore, OneStore }

    public const string DAILY_RESET_TIME = "09:00:00";
    public const int HourSeconds = 3600;
    public static readonly TimeSpan RaidPartyInviteExpireRefreshMinutes = TimeSpan.FromMinutes(1);
    public static readonly WaitForFixedUpdate WaitForFixedUpdate = new WaitForFixedUpdate();
    public static readonly List<JSONNode> EmptyJsonList = new List<JSONNode>();
    public static readonly Table[] NotClearingTablesFromCache = { Table.TranslationString, Table.TranslationStringPackage };

    public const string POSITIVE_TEXT_COLOR_HTML = "1EFF00";
    public const string NEGATIVE_TEXT_COLOR_HTML = "FF3C3C";
    public static readonly Color[] RAID_PLAYER_COLORS = { new Color(0.25f, 0.6f, 1f), new Color(1f, 0.35f, 0.35f), new Color(0.4f, 0.9f, 0.3f), new Color(1f, 0.8f, 0.2f) };

    private const float REFERENCE_WIDTH = 1280f;
    private const float REFERENCE_HEIGHT = 720f;
    // 캔버스 기준 해상도(1280x720)를 화면 비율에 맞게 늘린 UI 크기
    public static float CurrentScreenWidth { get { return Mathf.Max(REFERENCE_WIDTH, REFERENCE_HEIGHT * Screen.width / Screen.height); } }
    public static float CurrentScreenHeight { get { return Mathf.Max(REFERENCE_HEIGHT, REFERENCE_WIDTH * Screen.height / Screen.width); } }
    public static float CurrentScreenSafeWidth { get { return CurrentScreenWidth; } }
    public static float CurrentScreenSafeHeight { get { return CurrentScreenHeight; } }

    public static readonly Dictionary<SystemLanguage, string> SupportSystemLanguages_AsString = new Dictionary<SystemLanguage, string>
    {
        { SystemLanguage.Korean, "Korean" },
        { SystemLanguage.English, "English" },
    };

    private static T[] Values<T>() { return Enum.GetValues(typeof(T)).Cast<T>().Distinct().ToArray(); }
    private static Dictionary<string, T> ByString<T>() { return Values<T>().ToDictionary(value => value.ToString()); }
    private static string[] AsString<T>(Func<T, string> toString = null)
    {
        var values = Values<T>();
        var strings = new string[values.Length == 0 ? 0 : values.Max(value => Convert.ToInt32(value)) + 1];
        foreach (var value in values)
            strings[Convert.ToInt32(value)] = toString == null ? value.ToString() : toString(value);
        return strings;
    }
    private static Dictionary<T, string> Keys<T>(string format) { return Values<T>().ToDictionary(value => value, value => string.Format(format, value)); }

    public static readonly string[] GameModesAsString = AsString<GAME_MODE>();
    public static readonly string[] ProductTypesAsString = AsString<ProductType>();
    public static string GetProductTypeAsString(ProductType productType) { return ProductTypesAsString[(int)productType]; }
    public static readonly string[] PurchaseLimitTypeAsString = AsString<PurchaseLimitType>(type => type + "PurchaseLimit");
    public static readonly string[] PurchaseCountTypeAsString = AsString<PurchaseLimitType>(type => type + "PurchaseCount");
    public static readonly string[] RaidPartyInvitableStateTypeAsString = AsString<RaidPartyInvitableStateType>();
    public static readonly Dictionary<string, BattlePositionType> BattlePositionTypes_ByString = ByString<BattlePositionType>();
    public static readonly Dictionary<string, FriendModeType> FriendModeTypes_ByString = ByString<FriendModeType>();
    public static readonly Dictionary<FriendModeType, string> FriendModeTypeDescStringKeys = Keys<FriendModeType>("{{FriendModeDesc_{0}}}");

    public static readonly Dictionary<string, EpisodeDifficultyType> EpisodeDifficultyTypes_ByString = ByString<EpisodeDifficultyType>();
    public static readonly string[] EpisodeDifficultyTypes_AsString = AsString<EpisodeDifficultyType>();
    public static readonly int EpisodeDifficultyTypeCount = EpisodeDifficultyTypes_AsString.Length;
    public static readonly Dictionary<EpisodeDifficultyType, string> EpisodeDifficultyTypeNames_ByEpisodeDifficultyType = Keys<EpisodeDifficultyType>("Episode_Difficulty{0}");

    public static readonly HeroRarityType[] HeroRarityTypes = Values<HeroRarityType>();
    public static readonly string[] HeroRarityTypesAsString = AsString<HeroRarityType>();
    public static readonly Dictionary<HeroRarityType, string> HeroRarityNameKeys_ByHeroRarityType = Keys<HeroRarityType>("{{HeroRarity_{0}}}");
    public static readonly Dictionary<HeroRarityType, string> EpisodeCostRarityImagePath_ByHeroRarityType = HeroRarityTypes.ToDictionary(type => type, type => ResourceManager.GetEpisodeImagePath("EpisodeCost_" + type));
    private static readonly string[] HeroRarityColors = { "FFFFFF", "1EFF00", "0070FF", "A335EE", "FF8000" };
    public static HeroRarityType GetHeroRarityType(string rarity) { return (HeroRarityType)Enum.Parse(typeof(HeroRarityType), rarity); }
    public static string GetHeroRarityTypeAsString(HeroRarityType heroRarityType) { return HeroRarityTypesAsString[(int)heroRarityType]; }
    public static string GetHeroRarityName(string rarity) { return Util.FormatTranslationString("HeroRarity_" + rarity); }
    public static string GetHeroRarityColoredName(HeroRarityType heroRarityType)
    {
        return Util.WrapColorTag(HeroRarityColors[(int)heroRarityType], GetHeroRarityName(GetHeroRarityTypeAsString(heroRarityType)));
    }

    public static readonly Dictionary<string, EquipmentRarityType> EquipmentRarityTypes_ByString = ByString<EquipmentRarityType>();
    public static readonly string[] EquipmentRarityTypesForSetTab = { EquipmentRarityType.Mythic.ToString() };
    public static readonly EquipmentFilterType[] EquipmentFilterTypes = Values<EquipmentFilterType>();
    public static readonly Dictionary<EquipmentFilterType, string> EquipmentFilterTypeNames = Keys<EquipmentFilterType>("{{EquipmentFilter_{0}}}");
    public static readonly EquipmentSortType[] EquipmentSortTypes = Values<EquipmentSortType>();
    public static readonly Dictionary<EquipmentSortType, string> EquipmentSortTypeNames = Keys<EquipmentSortType>("EquipmentSort_{0}");

    private static string EquipmentRarity(JSONNode equipment)
    {
        EquipmentRarityType rarity;
        EquipmentRarityTypes_ByString.TryGetValue(TableUtils.Tables.EquipmentStatInfo.GetValueByEquipmentIndex(equipment["Index"].Value, "Rarity").Value, out rarity);
        return ((int)rarity).ToString("D2");
    }
    private static readonly Func<JSONNode, string> ByLevel = equipment => equipment["Level"].AsInt.ToString("D4");
    private static readonly Func<JSONNode, string> ByRarity = EquipmentRarity;
    private static readonly Func<JSONNode, string> ByEvolveGrade = equipment => TableUtils.Tables.EquipmentStatInfo.GetValueByEquipmentIndex(equipment["Index"].Value, "EvolveGrade").AsInt.ToString("D2");
    private static readonly Func<JSONNode, string> BySet = equipment => TableUtils.Tables.EquipmentInfo.Get(equipment["Index"].Value, "SetGroupIndex").Value;
    private static readonly Func<JSONNode, string> ByHero = equipment => MonoBehaviourSingleton<MyAccountInfo>.Instance.GetHeroIdByEquippedEquipmentId(equipment["Id"].Value);
    private static readonly Func<JSONNode, string> ByIndex = equipment => equipment["Index"].Value;
    public static readonly Func<JSONNode, string>[][] EquipmentSortFuncs =
    {
        new[] { ByLevel, ByRarity, ByEvolveGrade, ByIndex },
        new[] { ByRarity, ByEvolveGrade, ByLevel, ByIndex },
        new[] { ByEvolveGrade, ByRarity, ByLevel, ByIndex },
        new[] { BySet, ByRarity, ByLevel, ByIndex },
        new[] { ByHero, ByRarity, ByLevel, ByIndex },
    };

    public static readonly GuildMemberSortType[] GuildMemberSortTypes = Values<GuildMemberSortType>();
    public static readonly Dictionary<GuildMemberSortType, string> GuildMemberSortTypeNames = Keys<GuildMemberSortType>("GuildMemberSort_{0}");

    public static readonly GuildWarTeamType[] GuildWarTeamTypes = Values<GuildWarTeamType>();
    public static readonly Dictionary<string, GuildWarTeamType> GuildWarTeamTypes_ByString = ByString<GuildWarTeamType>();
    public static readonly string[] GuildWarTeamTypes_AsString = AsString<GuildWarTeamType>();
    // 아군 A(파랑), 적군 B(빨강), 중립 C(회색)
    public static readonly Color[] GuildWarTeamColor = { new Color(0.2f, 0.55f, 1f), new Color(1f, 0.25f, 0.25f), new Color(0.6f, 0.6f, 0.6f) };
    // [내 팀][점령 팀] -> 내 기준 표시 팀
    public static readonly Dictionary<GuildWarTeamType, Dictionary<GuildWarTeamType, GuildWarTeamType>> GuildWarTeamTypesForStyle = GuildWarTeamTypes.ToDictionary(
        myTeam => myTeam,
        myTeam => GuildWarTeamTypes.ToDictionary(owner => owner, owner => owner == GuildWarTeamType.C ? GuildWarTeamType.C : owner == myTeam ? GuildWarTeamType.A : GuildWarTeamType.B));
    public static readonly Dictionary<string, GuildWarSpotType> GuildWarSpotTypes_ByString = ByString<GuildWarSpotType>();
    public static readonly int GuildWarSpotTypeCount = GuildWarSpotTypes_ByString.Count;
    // 팀별 화면 순서의 거점 번호 (B 팀은 맵이 뒤집힘)
    public static Dictionary<GuildWarTeamType, List<int>> GuildWarSpotNumbers_ByGuildWarTeamType
    {
        get
        {
            var spotNumbers = TableUtils.Tables.GuildWarSpotInfo.GetTable().Keys.Select(int.Parse).OrderBy(number => number).ToList();
            return new Dictionary<GuildWarTeamType, List<int>>
            {
                { GuildWarTeamType.A, spotNumbers },
                { GuildWarTeamType.B, Enumerable.Reverse(spotNumbers).ToList() },
            };
        }
    }

    public static readonly Dictionary<string, GuildWarStateType> GuildWarStateTypes_ByString = ByString<GuildWarStateType>();
    public static readonly string[] GuildWarStateTypes_AsString = AsString<GuildWarStateType>();
    public static readonly Dictionary<GuildWarStateType, string> GuildWarStateTypeNames_ByGuildWarStateType = Keys<GuildWarStateType>("GuildWarState_{0}");
    public static readonly Dictionary<GuildWarStateType, string> GuildWarStateTypeIngNames_ByGuildWarStateType = Keys<GuildWarStateType>("GuildWarStateIng_{0}");
}
