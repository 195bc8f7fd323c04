/*
 * Sends gameplay, shop and currency events to the Tapjoy SDK as analytics events, and pushes user
 * profile values and two cohort variables. Almost every public tracker returns early unless the
 * app runs on a mobile platform and MyAuthInfo reports a Stove account type, then turns enum
 * values into Korean labels through the ConvertToString overloads and calls
 * TapjoyUnity.Tapjoy.TrackEvent; TrackFirstInstall is the exception, checking only the platform
 * and a PlayerPrefs key. The component instance subscribes on enable to the account's cumulative
 * payment and level streams and re-sends the matching cohort bucket when either changes, while
 * SetUserInfo pushes the whole profile at once. All values come from shared singletons
 * (MyAccountInfo, MyAuthInfo, MyFriendsInfo) and TableUtils tables, and the trackers are static,
 * so callers use them without the instance.
 */
using System.Collections.Generic;
using SimpleJSON;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 텁조이 서버로 트래킹 정보를 보낸다.
/// </summary>
public class TapjoyManager : MonoBehaviourSingleton<TapjoyManager>
{
    /// <summary>
    /// Overrides the MonoBehaviourSingleton flag with a constant true; the effect of the flag is
    /// handled entirely by the base class.
    /// </summary>
    protected override bool DontDestroy
    {
        get { return true; }
    }

    /// <summary>
    /// Only forwards to the base Awake, so the base singleton setup still runs; an override that
    /// dropped this call would skip it.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
    }

    /// <summary>
    /// Subscriptions are rebuilt on every enable: TakeUntilDisable(this) completes each stream when
    /// the component is disabled, so a disable/enable cycle does not stack duplicate handlers.
    /// Skip(1) drops the first emission; for a source that replays its current value on subscribe,
    /// as a UniRx ReactiveProperty does, this means only later changes re-send a cohort. These
    /// callbacks do not run the platform or account type check that SetUserInfo does before calling
    /// SetUserCohort.
    /// </summary>
    private void OnEnable()
    {
        // The emitted payment value is ignored (the lambda parameter is a discard); SetUserCohort
        // reads CumulativePayment.Value again, so the bucket always reflects the value current at
        // callback time.
        MyAccountInfo.Instance.CumulativePayment
            .Skip(1)
            .TakeUntilDisable(this)
            .Subscribe(_ =>
        {
            SetUserCohort(MyEnum.TapjoyUserCohort.CumulativePayment);
        });

        // Same pattern for the level stream: any level change after the first emission re-sends
        // cohort slot 2 with the level read back from MyAccountInfo.
        MyAccountInfo.Instance.Level
            .Skip(1)
            .TakeUntilDisable(this)
            .Subscribe(_ =>
        {
            SetUserCohort(MyEnum.TapjoyUserCohort.Level);
        });
    }

    /// <summary>
    /// Maps a category enum to the Korean text used as the Tapjoy category argument. Members
    /// without a case fall through to the enum's own name via ToString, so a newly added category
    /// still produces an event, just with an untranslated label.
    /// </summary>
    private static string ConvertToString(MyEnum.TapjoyCategory tapjoyCategory)
    {
        switch (tapjoyCategory)
        {
            case MyEnum.TapjoyCategory.Master:
                return "마스터";
            case MyEnum.TapjoyCategory.Hero:
                return "영웅";
            case MyEnum.TapjoyCategory.ChangedCurrency:
                return "통화 변화량";
            case MyEnum.TapjoyCategory.ChangedProduct:
                return "아이템 변화량";
            case MyEnum.TapjoyCategory.CurrentProperty:
                return "보유 자산";
            case MyEnum.TapjoyCategory.EquipmentAndEnhancement:
                return "장비/강화";
            case MyEnum.TapjoyCategory.Contents:
                return "콘텐츠 이용";
            case MyEnum.TapjoyCategory.HeroSetPosition:
                return "영웅 배치";
            case MyEnum.TapjoyCategory.Social:
                return "소셜";
            case MyEnum.TapjoyCategory.Guide:
                return "가이드";
            case MyEnum.TapjoyCategory.FirstInstall:
                return "첫실행";
            case MyEnum.TapjoyCategory.Shop:
                return "상점";
            default:
                // The fallback keeps the call total: no category value ever yields null or throws
                // here.
                return tapjoyCategory.ToString();
        }
    }

    /// <summary>
    /// Maps an event enum to the Korean event name passed to TrackEvent. Several labels match those
    /// of the TapjoyWhence overload (for example the TimeRift and MagicTower texts), because the
    /// same content is reported both as an event and as a source.
    /// </summary>
    private static string ConvertToString(MyEnum.TapjoyEvent tapjoyEvent)
    {
        switch (tapjoyEvent)
        {
            case MyEnum.TapjoyEvent.UserLevelUp:
                return "유저 레벨업";
            case MyEnum.TapjoyEvent.UserCreate:
                return "유저 생성";
            case MyEnum.TapjoyEvent.HeroGet:
                return "영웅 획득";
            case MyEnum.TapjoyEvent.HeroEvolve:
                return "영웅 진화";
            case MyEnum.TapjoyEvent.HeroPromotion:
                return "영웅 승급";
            case MyEnum.TapjoyEvent.HeroTranscendence:
                return "영웅 초월";
            case MyEnum.TapjoyEvent.HeroSeal:
                return "영웅 봉인";
            case MyEnum.TapjoyEvent.HeroExtract:
                return "영웅 추출";
            case MyEnum.TapjoyEvent.RunePut:
                return "룬 장착";
            case MyEnum.TapjoyEvent.SkillReinforce:
                return "스킬 강화";
            case MyEnum.TapjoyEvent.EquipmentPut:
                return "장비 장착";
            case MyEnum.TapjoyEvent.Campaign:
                return "캠패인";
            case MyEnum.TapjoyEvent.TimeRift:
                return "시공의균열";
            case MyEnum.TapjoyEvent.MagicTower:
                return "마법의탑";
            case MyEnum.TapjoyEvent.Arena:
                return "결투장";
            case MyEnum.TapjoyEvent.Skirmish:
                return "점령전";
            case MyEnum.TapjoyEvent.Rampart:
                return "성벽방어";
            case MyEnum.TapjoyEvent.Castle:
                return "공성전";
            case MyEnum.TapjoyEvent.RandomArena:
                return "난투장";
            case MyEnum.TapjoyEvent.Jungle:
                return "정글";
            case MyEnum.TapjoyEvent.GuildActivity:
                return "길드 활동";
            case MyEnum.TapjoyEvent.BeforeStoveLogin:
                return "첫 설치후 스토브 로그인 전";
            case MyEnum.TapjoyEvent.AfterStoveLogin:
                return "첫 설치후 스토브 로그인 후";
            case MyEnum.TapjoyEvent.PatchStart:
                return "첫 설치후 패치 시작";
            case MyEnum.TapjoyEvent.PatchHalf:
                return "첫 설치후 패치 50%";
            case MyEnum.TapjoyEvent.PatchEnd:
                return "첫 설치후 패치 완료";
            case MyEnum.TapjoyEvent.SpecialShop:
                return "랜덤 상점";
            case MyEnum.TapjoyEvent.NormalShop:
                return "종합 상점";
            case MyEnum.TapjoyEvent.CostumeShop:
                return "의상 상점";
            default:
                // Unlisted events are sent under their C# member name instead of a translated
                // label.
                return tapjoyEvent.ToString();
        }
    }

    /// <summary>
    /// Maps the source of a currency or item change to a Korean label; TrackChangedCurrency and
    /// TrackChangedProduct send this text as the first event parameter. NoTrack becomes the literal
    /// "Unknown", and any member without a case is sent under its enum name.
    /// </summary>
    private static string ConvertToString(MyEnum.TapjoyWhence whence)
    {
        switch (whence)
        {
            case MyEnum.TapjoyWhence.NoTrack:
                // The only English label in this table; reports therefore group untracked sources
                // under "Unknown" rather than under the enum name NoTrack.
                return "Unknown";
            case MyEnum.TapjoyWhence.Operator:
                return "운영자";
            case MyEnum.TapjoyWhence.BattleResult:
                return "게임플레이";
            case MyEnum.TapjoyWhence.Friend:
                return "친구";
            case MyEnum.TapjoyWhence.TeamSkill:
                return "팀스킬";
            case MyEnum.TapjoyWhence.TimeRift:
                return "시공의균열";
            case MyEnum.TapjoyWhence.Arena:
                return "결투장";
            case MyEnum.TapjoyWhence.Tutorial:
                return "튜토리얼";
            case MyEnum.TapjoyWhence.Campaign:
                return "캠패인";
            case MyEnum.TapjoyWhence.Skirmish:
                return "점령전";
            case MyEnum.TapjoyWhence.RandomArena:
                return "난투장";
            case MyEnum.TapjoyWhence.Jungle:
                return "정글";
            case MyEnum.TapjoyWhence.MagicTower:
                return "마법의탑";
            case MyEnum.TapjoyWhence.Castle:
                return "공성전";
            case MyEnum.TapjoyWhence.Rampart:
                return "성벽방어";
            case MyEnum.TapjoyWhence.Siege:
                return "공성전";
            case MyEnum.TapjoyWhence.SummonTemple:
                return "소환소";
            case MyEnum.TapjoyWhence.Hero:
                return "영웅";
            case MyEnum.TapjoyWhence.Equipment:
                return "장비";
            case MyEnum.TapjoyWhence.Guild:
                return "길드";
            case MyEnum.TapjoyWhence.Costume:
                return "의상";
            case MyEnum.TapjoyWhence.MailBox:
                return "우편함";
            case MyEnum.TapjoyWhence.InGame:
                return "인게임";
            case MyEnum.TapjoyWhence.AutoTimer:
                return "자동";
            case MyEnum.TapjoyWhence.Guide:
                return "가이드";
            case MyEnum.TapjoyWhence.SpecialShop:
                return "특별 상점";
            case MyEnum.TapjoyWhence.CostumeShop:
                return "의상 상점";
            case MyEnum.TapjoyWhence.NormalShop:
                return "종합 상점";
            case MyEnum.TapjoyWhence.MonthlyShop:
                return "월정액 패키지";
            case MyEnum.TapjoyWhence.UserLevelShop:
                return "레벨업 패키지";
            case MyEnum.TapjoyWhence.CashPackageShop:
                return "패키지 상점";
            case MyEnum.TapjoyWhence.ProductSell:
                return "아이템 판매";
            case MyEnum.TapjoyWhence.EquipmentSell:
                return "장비 판매";
            case MyEnum.TapjoyWhence.CampaignStarRewards:
                return "캠패인 별 보상";
            case MyEnum.TapjoyWhence.CampaignActClearRewards:
                return "캠패인 액트 완료 보상";
            case MyEnum.TapjoyWhence.JungleRewards:
                return "정글 보상";
            case MyEnum.TapjoyWhence.DailyQuestRewards:
                return "일일퀘스트 보상";
            case MyEnum.TapjoyWhence.WeeklyQuestRewards:
                return "주간퀘스트 보상";
            case MyEnum.TapjoyWhence.MonthlyQuestRewards:
                return "월간퀘스트 보상";
            case MyEnum.TapjoyWhence.AchievementQuestRewards:
                return "업적퀘스트 보상";
            case MyEnum.TapjoyWhence.SpecialQuestRewards:
                return "특별퀘스트 보상";
            case MyEnum.TapjoyWhence.NewbieQuestRewards:
                return "용사의일지 보상";
            case MyEnum.TapjoyWhence.HeroCollectionRewards:
                return "도감 보상";
            case MyEnum.TapjoyWhence.RandomArenaPracticeRewards:
                return "난투장연습 보상";
            case MyEnum.TapjoyWhence.SummonTempleMileageRewards:
                return "소환소 보상";
            case MyEnum.TapjoyWhence.UserLevelRewards:
                return "마스터 레벨업 보상";
            case MyEnum.TapjoyWhence.GuildWeeklyRewards:
                return "길드 주간 보상";
            case MyEnum.TapjoyWhence.MagicTowerWeeklyRewards:
                return "마법의탑 주간 보상";
            case MyEnum.TapjoyWhence.SkirmishWeeklyRewards:
                return "점령전 주간 보상";
            case MyEnum.TapjoyWhence.CastleWeeklyRewards:
                return "공성전 주간 보상";
            case MyEnum.TapjoyWhence.CastleDailyRewards:
                return "공성전 일일 보상";
            case MyEnum.TapjoyWhence.ArenaWeeklyRewards:
                return "결투장 주간 보상";
            case MyEnum.TapjoyWhence.ArenaDailyRewards:
                return "결투장 일일 보상";
            case MyEnum.TapjoyWhence.JungleDailyRewards:
                return "정글 일일 보상";
            case MyEnum.TapjoyWhence.SkirmishDailyRewards:
                return "점령전 일일 보상";
            case MyEnum.TapjoyWhence.UserAttend:
                return "출석";
            case MyEnum.TapjoyWhence.GuildAttend:
                return "길드 출석";
            case MyEnum.TapjoyWhence.HeroComposite:
                return "영웅 합성";
            case MyEnum.TapjoyWhence.HeroEvolve:
                return "영웅 진화";
            case MyEnum.TapjoyWhence.HeroRune:
                return "영웅 룬";
            case MyEnum.TapjoyWhence.HeroPromote:
                return "영웅 승급";
            case MyEnum.TapjoyWhence.HeroReinforce:
                return "영웅 강화";
            case MyEnum.TapjoyWhence.HeroExtract:
                return "영웅 추출";
            case MyEnum.TapjoyWhence.HeroSeal:
                return "영웅 봉인";
            case MyEnum.TapjoyWhence.HeroTranscendence:
                return "영웅 초월";
            case MyEnum.TapjoyWhence.HeroSkillReinforce:
                return "영웅 스킬 강화";
            case MyEnum.TapjoyWhence.RuneSlotColorChange:
                return "룬 색 변경";
            case MyEnum.TapjoyWhence.RuneTakeoff:
                return "룬 제거";
            case MyEnum.TapjoyWhence.EquipmentOptionChange:
                return "장비 옵션 변경";
            case MyEnum.TapjoyWhence.EquipmentRandomEvolve:
                return "장비 랜덤 강화";
            case MyEnum.TapjoyWhence.EquipmentPut:
                return "장비 착용";
            case MyEnum.TapjoyWhence.EquipmentTakeoff:
                return "장비 제거";
            case MyEnum.TapjoyWhence.EquipmentInventoryExpand:
                return "장비 보관함 확장";
            case MyEnum.TapjoyWhence.EquipmentReinforce:
                return "장비 강화";
            case MyEnum.TapjoyWhence.EvolveMaterialCombine:
                return "진화석 합성";
            case MyEnum.TapjoyWhence.PromotionMaterialCombine:
                return "승급재료 합성";
            case MyEnum.TapjoyWhence.RuneCombine:
                return "룬 합성";
            default:
                // Default branch, as in the other overloads, returns the enum name so every
                // TapjoyWhence value maps to some string.
                return whence.ToString();
        }
    }

    // 누계 충전 금액 단계별 Cohort
    private static string GetCumulativePaymentCohortString(float cumulativePayment)
    {
        // Exact float comparison: only a payment of exactly 0 returns "0". Every other value below
        // 30000, including fractions such as 0.5 and any negative value, lands in the "1~29999"
        // bucket. Traces: 45000 fails < 30000 and passes < 50000, giving "30000~49999"; 999999
        // gives "500000~999999"; 1000000 fails every test and reaches the open bucket "1000000~".
        if (cumulativePayment == 0.0f)
        {
            return "0";
        }
        else if (cumulativePayment < 30000)
        {
            return "1~29999";
        }
        else if (cumulativePayment < 50000)
        {
            return "30000~49999";
        }
        else if (cumulativePayment < 100000)
        {
            return "50000~99999";
        }
        else if (cumulativePayment < 200000)
        {
            return "100000~199999";
        }
        else if (cumulativePayment < 500000)
        {
            return "200000~499999";
        }
        else if (cumulativePayment < 1000000)
        {
            return "500000~999999";
        }
        else
        {
            return "1000000~";
        }
    }

    /// <summary>
    /// Levels up to 10 are reported as their own number (level 7 becomes "7"; 0 or a negative level
    /// is also sent as its own number), then in five-level buckets with inclusive upper bounds.
    /// Traces: 13 fails &lt;= 10 and passes &lt;= 15, giving "11~15"; 50 passes &lt;= 50, giving
    /// "46~50"; 51 fails every test and gets the open bucket "50~".
    /// </summary>
    private static string GetLevelCohort(int level)
    {
        if (level <= 10)
        {
            return level.ToString();
        }
        else if (level <= 15)
        {
            return "11~15";
        }
        else if (level <= 20)
        {
            return "16~20";
        }
        else if (level <= 25)
        {
            return "21~25";
        }
        else if (level <= 30)
        {
            return "26~30";
        }
        else if (level <= 35)
        {
            return "31~35";
        }
        else if (level <= 40)
        {
            return "36~40";
        }
        else if (level <= 45)
        {
            return "41~45";
        }
        else if (level <= 50)
        {
            return "46~50";
        }
        else
        {
            return "50~";
        }
    }

    /// <summary>
    /// Writes one Tapjoy cohort slot: slot 1 holds the payment bucket and slot 2 the level bucket.
    /// Both read the current values from MyAccountInfo instead of taking them as arguments, so
    /// callers only choose which slot to refresh. Any other TapjoyUserCohort value matches no case
    /// and sends nothing.
    /// </summary>
    private void SetUserCohort(MyEnum.TapjoyUserCohort cohort)
    {
        switch (cohort)
        {
            case MyEnum.TapjoyUserCohort.CumulativePayment:
                // Cohort slot 1: the payment bucket string from GetCumulativePaymentCohortString,
                // e.g. a cumulative payment of 120000 sends "100000~199999".
                TapjoyUnity.Tapjoy.SetUserCohortVariable(1, GetCumulativePaymentCohortString(MyAccountInfo.Instance.CumulativePayment.Value));
                break;
            case MyEnum.TapjoyUserCohort.Level:
                // Cohort slot 2: the level bucket string from GetLevelCohort, e.g. level 23 sends
                // "21~25".
                TapjoyUnity.Tapjoy.SetUserCohortVariable(2, GetLevelCohort(MyAccountInfo.Instance.Level.Value));
                break;
        }
    }

    /// <summary>
    /// Pushes the full user profile in one go: user ID, level, friend count, then both cohort
    /// slots. The Tapjoy user ID is the account nickname, not an account key. The friends
    /// collection must already be loaded, because .Count is read from MyFriends.Value and a null
    /// list throws here.
    /// </summary>
    public void SetUserInfo()
    {
        // Same gate as the trackers: off mobile platforms, or when the account type check fails,
        // nothing at all is sent, not even the cohort values.
        if (!Application.isMobilePlatform || !MyAuthInfo.Instance.IsStoveAccountType())
        {
            return;
        }

        TapjoyUnity.Tapjoy.SetUserID(MyAccountInfo.Instance.Nickname.Value);
        TapjoyUnity.Tapjoy.SetUserLevel(MyAccountInfo.Instance.Level.Value);
        TapjoyUnity.Tapjoy.SetUserFriendCount(MyFriendsInfo.Instance.MyFriends.Value.Count);

        // Sends both cohorts directly instead of relying on the OnEnable subscriptions, which skip
        // their first value and so never report the values already present at subscription time.
        SetUserCohort(MyEnum.TapjoyUserCohort.CumulativePayment);
        SetUserCohort(MyEnum.TapjoyUserCohort.Level);
    }

    /// <summary>
    /// 8. 마스터 레벨업 시점
    /// </summary> 
    public static void TrackUserLevelUp(int nextLevel)
    {
        // Standard gate shared by the trackers: both a mobile platform and a Stove account type
        // are required, otherwise the call is a silent no-op.
        if (!Application.isMobilePlatform || !MyAuthInfo.Instance.IsStoveAccountType())
        {
            return;
        }

        string tapjoyCategory = ConvertToString(MyEnum.TapjoyCategory.Master);
        string eventName = ConvertToString(MyEnum.TapjoyEvent.UserLevelUp);
        // The new level is sent as the first parameter text (e.g. 12 becomes "12"), the second
        // parameter is null and the event value is 1, so each level-up counts once.
        TapjoyUnity.Tapjoy.TrackEvent(tapjoyCategory, eventName, nextLevel.ToString(), null, 1);
    }

    /// <summary>
    /// 9. 마스터 생성 완료
    /// </summary>
    public static void TrackUserCreate()
    {
        if (!Application.isMobilePlatform || !MyAuthInfo.Instance.IsStoveAccountType())
        {
            return;
        }

        string tapjoyCategory = ConvertToString(MyEnum.TapjoyCategory.Master);
        string eventName = ConvertToString(MyEnum.TapjoyEvent.UserCreate);
        // Uses the shortest TrackEvent overload with only category, event name and value 1:
        // account creation carries no parameters.
        TapjoyUnity.Tapjoy.TrackEvent(tapjoyCategory, eventName, 1);
    }

    /// <summary>
    /// 11. 설치후 처음 진행하는 행동 트래킹
    /// </summary>
    public static void TrackFirstInstall(MyEnum.TapjoyEvent etcEvent)
    {
        // Only the platform is checked, not the account type, so events such as the ones before
        // login can be recorded before any account exists.
        if (!Application.isMobilePlatform)
        {
            return;
        }

        // Once the "PatchEnded" key exists in PlayerPrefs, every first-install event is suppressed
        // for good. This method only reads the key and never writes it, so first-install tracking
        // stops only after something else creates it.
        if (PlayerPrefs.HasKey("PatchEnded"))
        {
            return;
        }

        string tapjoyCategory = ConvertToString(MyEnum.TapjoyCategory.FirstInstall);
        // The caller picks which first-install step is sent; any TapjoyEvent works here, but only
        // the patch and login members have first-install labels in the event table.
        string eventName = ConvertToString(etcEvent);
        TapjoyUnity.Tapjoy.TrackEvent(tapjoyCategory, eventName, 1);
    }

    /// <summary>
    /// 14. 영웅 획득
    /// </summary>
    public static void TrackHeroGet(string heroIndex, int evolveGrade)
    {
        if (!Application.isMobilePlatform || !MyAuthInfo.Instance.IsStoveAccountType())
        {
            return;
        }

        // Hero events share one shape: three string parameters, value 1, then two unused
        // name/value pairs passed as null and 0.
        string tapjoyCategory = ConvertToString(MyEnum.TapjoyCategory.Hero);
        string eventName = ConvertToString(MyEnum.TapjoyEvent.HeroGet);
        string parameter1 = heroIndex;
        // Rarity is looked up from the HeroInfo table by the hero index, so the index must exist
        // in that table; the node's Value text is sent unchanged as the second parameter.
        string parameter2 = TableUtils.Tables.HeroInfo.Get(heroIndex)["Rarity"].Value;
        // Combined key for grouping by hero and star grade: hero "101" at grade 5 gives "101_5성".
        string parameter3 = string.Format("{0}_{1}성", heroIndex, evolveGrade);
        TapjoyUnity.Tapjoy.TrackEvent(tapjoyCategory, eventName, parameter1, parameter2, parameter3, 1, null, 0, null, 0);
    }

    /// <summary>
    /// 15. 영웅 진화
    /// </summary>
    public static void TrackHeroEvolve(string heroIndex, int evolveGrade)
    {
        if (!Application.isMobilePlatform || !MyAuthInfo.Instance.IsStoveAccountType())
        {
            return;
        }

        string tapjoyCategory = ConvertToString(MyEnum.TapjoyCategory.Hero);
        string eventName = ConvertToString(MyEnum.TapjoyEvent.HeroEvolve);
        string parameter1 = heroIndex;
        // Evolution reports the reached grade alone as the second parameter, e.g. grade 6 gives
        // "6성", and combined with the hero index as the third.
        string parameter2 = string.Format("{0}성", evolveGrade);
        string parameter3 = string.Format("{0}_{1}성", heroIndex, evolveGrade);
        TapjoyUnity.Tapjoy.TrackEvent(tapjoyCategory, eventName, parameter1, parameter2, parameter3, 1, null, 0, null, 0);
    }

    /// <summary>
    /// 16. 영웅 승급
    /// </summary>
    public static void TrackHeroPromotion(string heroIndex, int promotionGrade)
    {
        if (!Application.isMobilePlatform || !MyAuthInfo.Instance.IsStoveAccountType())
        {
            return;
        }

        string tapjoyCategory = ConvertToString(MyEnum.TapjoyCategory.Hero);
        string eventName = ConvertToString(MyEnum.TapjoyEvent.HeroPromotion);
        string parameter1 = heroIndex;
        // Promotion uses a stage suffix instead of stars: grade 3 gives "3단계", and the third
        // parameter becomes e.g. "101_3단계".
        string parameter2 = string.Format("{0}단계", promotionGrade);
        string parameter3 = string.Format("{0}_{1}단계", heroIndex, promotionGrade);
        TapjoyUnity.Tapjoy.TrackEvent(tapjoyCategory, eventName, parameter1, parameter2, parameter3, 1, null, 0, null, 0);
    }

    /// <summary>
    /// 17. 영웅 초월
    /// </summary>
    public static void TrackHeroTranscendence(string heroIndex, int transcendenceGrade)
    {
        if (!Application.isMobilePlatform || !MyAuthInfo.Instance.IsStoveAccountType())
        {
            return;
        }

        string tapjoyCategory = ConvertToString(MyEnum.TapjoyCategory.Hero);
        string eventName = ConvertToString(MyEnum.TapjoyEvent.HeroTranscendence);
        string parameter1 = heroIndex;
        // Transcendence formats exactly like promotion, stage number plus suffix, so only the
        // event name tells the two apart in reports.
        string parameter2 = string.Format("{0}단계", transcendenceGrade);
        string parameter3 = string.Format("{0}_{1}단계", heroIndex, transcendenceGrade);
        TapjoyUnity.Tapjoy.TrackEvent(tapjoyCategory, eventName, parameter1, parameter2, parameter3, 1, null, 0, null, 0);
    }

    /// <summary>
    /// 추가!! 영웅 봉인
    /// </summary>
    public static void TrackHeroSeal(string heroIndex)
    {
        if (!Application.isMobilePlatform || !MyAuthInfo.Instance.IsStoveAccountType())
        {
            return;
        }

        string tapjoyCategory = ConvertToString(MyEnum.TapjoyCategory.Hero);
        string eventName = ConvertToString(MyEnum.TapjoyEvent.HeroSeal);
        string parameter1 = heroIndex;
        string parameter2 = heroIndex;
        // Seal has no grade to report: the second parameter is an empty string and the hero index
        // is sent both as the first and the third parameter.
        TapjoyUnity.Tapjoy.TrackEvent(tapjoyCategory, eventName, parameter1, string.Empty, parameter2, 1, null, 0, null, 0);
    }

    /// <summary>
    /// 추가!! 영웅 추출
    /// </summary>
    public static void TrackHeroExtract(string heroIndex, int evolveGrade)
    {
        if (!Application.isMobilePlatform || !MyAuthInfo.Instance.IsStoveAccountType())
        {
            return;
        }

        string tapjoyCategory = ConvertToString(MyEnum.TapjoyCategory.Hero);
        string eventName = ConvertToString(MyEnum.TapjoyEvent.HeroExtract);
        string parameter1 = heroIndex;
        // Extraction keeps the second slot empty and moves the combined index/grade key to the
        // third, e.g. "101_4성".
        string parameter2 = string.Format("{0}_{1}성", heroIndex, evolveGrade);
        TapjoyUnity.Tapjoy.TrackEvent(tapjoyCategory, eventName, parameter1, string.Empty, parameter2, 1, null, 0, null, 0);
    }

    /// <summary>
    /// 23. 캠페인 영웅배치 완료시
    /// </summary>
    public static void TrackCampaignHeroSetPosition(string difficulty, int act, int step, JSONArray heroes)
    {
        // Each hero set-position tracker sends one event per hero in the lineup, all with the same
        // two context parameters and the hero index as the third. Lineups arrive as a JSON array
        // whose entries carry an "Id"; entries whose Id does not resolve through GetHeroData are
        // skipped, so a five-hero lineup with one unknown Id yields four events and an empty array
        // sends nothing.
        if (!Application.isMobilePlatform || !MyAuthInfo.Instance.IsStoveAccountType())
        {
            return;
        }

        string category = ConvertToString(MyEnum.TapjoyCategory.HeroSetPosition);
        string eventName = ConvertToString(MyEnum.TapjoyEvent.Campaign);
        string parameter1 = difficulty.ToString();
        // Stage label in act-step form: act 2, step 7 gives "2-7".
        string parameter2 = string.Format("{0}-{1}", act, step);
        heroes.GetAsList().ForEach(hero =>
        {
            // The JSON node is converted to a string by SimpleJSON's implicit conversion; it is an
            // account-specific hero Id, which GetHeroData turns into the table hero index that is
            // actually reported.
            string heroId = hero["Id"];
            HeroData heroData = MyAccountInfo.Instance.GetHeroData(heroId);
            if (heroData != null)
            {
                string heroIndex = heroData.HeroIndex;
                TapjoyUnity.Tapjoy.TrackEvent(category, eventName, parameter1, parameter2, heroIndex, 1, null, 0, null, 0);
            }
        });
    }

    /// <summary>
    /// 24. 시공의균열 영웅배치 완료시
    /// </summary>
    public static void TrackTimeRiftHeroSetPosition(string act, int step, JSONArray heroes)
    {
        if (!Application.isMobilePlatform || !MyAuthInfo.Instance.IsStoveAccountType())
        {
            return;
        }

        string category = ConvertToString(MyEnum.TapjoyCategory.HeroSetPosition);
        string eventName = ConvertToString(MyEnum.TapjoyEvent.TimeRift);
        // Context labels are built by prefixing: act "3" gives "Act3" and step 2 gives "난이도2";
        // here the step argument is used as the difficulty label.
        string parameter1 = "Act" + act;
        string parameter2 = "난이도" + step;
        heroes.GetAsList().ForEach(hero =>
        {
            string heroId = hero["Id"];
            HeroData heroData = MyAccountInfo.Instance.GetHeroData(heroId);
            if (heroData != null)
            {
                string heroIndex = heroData.HeroIndex;
                TapjoyUnity.Tapjoy.TrackEvent(category, eventName, parameter1, parameter2, heroIndex, 1, null, 0, null, 0);
            }
        });
    }

    /// <summary>
    /// 25. 마법의탑 영웅배치 완료시
    /// </summary>
    public static void TrackMagicTowerHeroSetPosition(int floor, MyEnum.HEROROLE_TYPE bannedRoleType, JSONArray heroes)
    {
        if (!Application.isMobilePlatform || !MyAuthInfo.Instance.IsStoveAccountType())
        {
            return;
        }

        string category = ConvertToString(MyEnum.TapjoyCategory.HeroSetPosition);
        string eventName = ConvertToString(MyEnum.TapjoyEvent.MagicTower);
        // Floor 12 gives "12층"; the banned role is sent under its enum member name followed by the
        // "금지" suffix, not a translated role label.
        string parameter1 = floor + "층";
        string parameter2 = bannedRoleType.ToString() + "금지";
        heroes.GetAsList().ForEach(hero =>
        {
            string heroId = hero["Id"];
            HeroData heroData = MyAccountInfo.Instance.GetHeroData(heroId);
            if (heroData != null)
            {
                string heroIndex = heroData.HeroIndex;
                TapjoyUnity.Tapjoy.TrackEvent(category, eventName, parameter1, parameter2, heroIndex, 1, null, 0, null, 0);
            }
        });
    }

    /// <summary>
    /// 26. 결투장 영웅배치 완료시
    /// </summary>
    public static void TrackArenaHeroSetPosition(int arenaGrade, int matchGrade, JSONArray heroes)
    {
        if (!Application.isMobilePlatform || !MyAuthInfo.Instance.IsStoveAccountType())
        {
            return;
        }

        string category = ConvertToString(MyEnum.TapjoyCategory.HeroSetPosition);
        string eventName = ConvertToString(MyEnum.TapjoyEvent.Arena);
        // Grades become "5등급" and "Match등급4" style labels for a grade of 5 and a match grade of 4.
        string parameter1 = arenaGrade + "등급";
        string parameter2 = "Match등급" + matchGrade;
        heroes.GetAsList().ForEach(hero =>
        {
            string heroId = hero["Id"];
            HeroData heroData = MyAccountInfo.Instance.GetHeroData(heroId);
            if (heroData != null)
            {
                string heroIndex = heroData.HeroIndex;
                TapjoyUnity.Tapjoy.TrackEvent(category, eventName, parameter1, parameter2, heroIndex, 1, null, 0, null, 0);
            }
        });
    }

    /// <summary>
    /// 28. 공성전 영웅배치 완료시
    /// </summary>
    public static void TrackCastleHeroSetPosition(int castleGrade, bool win, List<HeroData> heroDatas)
    {
        if (!Application.isMobilePlatform || !MyAuthInfo.Instance.IsStoveAccountType())
        {
            return;
        }

        string category = ConvertToString(MyEnum.TapjoyCategory.HeroSetPosition);
        string eventName = ConvertToString(MyEnum.TapjoyEvent.Castle);
        string parameter1 = castleGrade + "등급";
        // The Format call only wraps the chosen literal: a win sends "승", a loss "패".
        string parameter2 = string.Format("{0}", win ? "승" : "패");
        // Castle receives already resolved HeroData objects, so no Id lookup or null filtering
        // happens here; every element is read for its HeroIndex and each produces one event.
        heroDatas.ForEach(heroData =>
        {
            string heroIndex = heroData.HeroIndex;
            TapjoyUnity.Tapjoy.TrackEvent(category, eventName, parameter1, parameter2, heroIndex, 1, null, 0, null, 0);
        });
    }

    /// <summary>
    /// 성벽 방어 영웅배치 완료시
    /// </summary>
    public static void TrackRampartHeroSetPosition(string rampartEnemyIndex, int difficulty, JSONArray heroes)
    {
        if (!Application.isMobilePlatform || !MyAuthInfo.Instance.IsStoveAccountType())
        {
            return;
        }

        string category = ConvertToString(MyEnum.TapjoyCategory.HeroSetPosition);
        string eventName = ConvertToString(MyEnum.TapjoyEvent.Rampart);
        string parameter1 = rampartEnemyIndex;
        // The enemy index is sent as-is and the numeric difficulty becomes e.g. "난이도3".
        string parameter2 = "난이도" + difficulty;
        heroes.GetAsList().ForEach(hero =>
        {
            string heroId = hero["Id"];
            HeroData heroData = MyAccountInfo.Instance.GetHeroData(heroId);
            if (heroData != null)
            {
                string heroIndex = heroData.HeroIndex;
                TapjoyUnity.Tapjoy.TrackEvent(category, eventName, parameter1, parameter2, heroIndex, 1, null, 0, null, 0);
            }
        });
    }

    /// <summary>
    /// 32. 난투장 영웅배치 완료시
    /// </summary>
    public static void TrackRandomArenaHeroSetPosition(int winCount, int loseCount, List<string> heroIndices)
    {
        if (!Application.isMobilePlatform || !MyAuthInfo.Instance.IsStoveAccountType())
        {
            return;
        }

        string category = ConvertToString(MyEnum.TapjoyCategory.HeroSetPosition);
        string eventName = ConvertToString(MyEnum.TapjoyEvent.RandomArena);
        // Record labels: 4 wins and 2 losses give "4승" and "2패".
        string parameter1 = winCount + "승";
        string parameter2 = loseCount + "패";
        // Hero indices arrive directly as strings, so each list entry becomes one event without
        // any account lookup; an empty list sends nothing.
        heroIndices.ForEach(heroIndex =>
        {
            TapjoyUnity.Tapjoy.TrackEvent(category, eventName, parameter1, parameter2, heroIndex, 1, null, 0, null, 0);
        });
    }

    /// <summary>
    /// 35. 각종 통화 획득/사용 Track
    /// </summary>
    public static void TrackChangedCurrency(MyEnum.CurrencyType currenceType, MyEnum.TapjoyWhence whence, int changedValue)
    {
        if (!Application.isMobilePlatform || !MyAuthInfo.Instance.IsStoveAccountType())
        {
            return;
        }

        // 변화가 없다면 스킵
        if (changedValue == 0)
        {
            // Zero changes end here before any label work; both signs continue below.
            return;
        }

        // The source label from the TapjoyWhence table becomes the first parameter, so reports can
        // split each currency by where it was gained or spent.
        string category = ConvertToString(MyEnum.TapjoyCategory.ChangedCurrency);
        string obtainLog = ConvertToString(whence);
        // The sign picks the event name and the value is sent as a positive amount: +500 becomes
        // an acquire event with value 500, -300 a use event with value 300.
        if (changedValue > 0)
        {
            // The currency name comes from the enum's ToString, not from a label table, so
            // currencies appear under their C# member names followed by the Korean verb.
            string eventName = currenceType.ToString() + " 획득";
            TapjoyUnity.Tapjoy.TrackEvent(category, eventName, obtainLog, null, changedValue);
        }
        else
        {
            string eventName = currenceType.ToString() + " 사용";
            TapjoyUnity.Tapjoy.TrackEvent(category, eventName, obtainLog, null, -changedValue);
        }
    }

    /// <summary>
    /// 36. 각종 아이템 획득/사용 Track
    /// </summary>
    public static void TrackChangedProduct(string productType, string productIndex, MyEnum.TapjoyWhence whence, int changedValue)
    {
        if (!Application.isMobilePlatform || !MyAuthInfo.Instance.IsStoveAccountType())
        {
            return;
        }
        // 변화가 없다면 스킵
        if (changedValue == 0)
        {
            // As with currency, a zero change sends nothing.
            return;
        }

        // Items use the caller's product type text in the event name, so events are grouped per
        // product type with acquire and use kept separate.
        string category = ConvertToString(MyEnum.TapjoyCategory.ChangedProduct);
        string obtainLog = ConvertToString(whence);
        if (changedValue > 0)
        {
            string eventName = productType + " 획득";
            // The third parameter joins the product index with the source label, e.g. product
            // "P10" from the mailbox gives "P10_" followed by the mailbox label; the same source
            // label is also the first parameter.
            string parameter1 = string.Format("{0}_{1}", productIndex, ConvertToString(whence));
            TapjoyUnity.Tapjoy.TrackEvent(category, eventName, obtainLog, null, parameter1, changedValue, null, 0, null, 0);
        }
        else
        {
            string eventName = productType + " 사용";
            string parameter1 = string.Format("{0}_{1}", productIndex, ConvertToString(whence));
            // Mirror of the gain branch: the negative change is negated so the event value is
            // always the positive quantity used.
            TapjoyUnity.Tapjoy.TrackEvent(category, eventName, obtainLog, null, parameter1, -changedValue, null, 0, null, 0);
        }
    }

    /// <summary>
    /// 37. 보유중인 각종 수치의 값을 리포트
    /// </summary>
    public static void TrackCurrentProperty(string type, int value)
    {
        // Reports a held amount rather than a change: the caller's type text becomes the event
        // name and the value is sent as the event value.
        if (!Application.isMobilePlatform || !MyAuthInfo.Instance.IsStoveAccountType())
        {
            return;
        }
        // 변화가 없다면 스킵
        if (value == 0)
        {
            // A value of 0 sends nothing; negative values pass this check and are sent unchanged.
            return;
        }

        string category = ConvertToString(MyEnum.TapjoyCategory.CurrentProperty);
        string obtainLog = type;
        TapjoyUnity.Tapjoy.TrackEvent(category, obtainLog, value);
    }

    /// <summary>
    /// 38. 영웅에 룬 장착 Track
    /// </summary>
    public static void TrackRunePut(string heroIndex, string runeIndex)
    {
        if (!Application.isMobilePlatform || !MyAuthInfo.Instance.IsStoveAccountType())
        {
            return;
        }

        string parameter0 = heroIndex;

        // Equipment and enhancement events use the four-argument overload with two parameters and
        // value 1.
        string category = ConvertToString(MyEnum.TapjoyCategory.EquipmentAndEnhancement);
        string eventName = ConvertToString(MyEnum.TapjoyEvent.RunePut);
        string parameter1 = parameter0;
        // The rune's grade comes from the RuneInfo table and is prefixed with "+", e.g. an
        // EvolveGrade of 3 sends "+3"; the rune index itself is not sent, only the hero index and
        // this grade.
        string parameter2 = "+" + TableUtils.Tables.RuneInfo.Get(runeIndex)["EvolveGrade"].Value;
        TapjoyUnity.Tapjoy.TrackEvent(category, eventName, parameter1, parameter2, 1);
    }

    /// <summary>
    /// 39. 영웅에 스킬 강화 Track
    /// </summary>
    public static void TrackSkillReinforce(string heroIndex, string skillIndex, int level)
    {
        if (!Application.isMobilePlatform || !MyAuthInfo.Instance.IsStoveAccountType())
        {
            return;
        }

        string parameter0 = heroIndex;

        string category = ConvertToString(MyEnum.TapjoyCategory.EquipmentAndEnhancement);
        string eventName = ConvertToString(MyEnum.TapjoyEvent.SkillReinforce);
        string parameter1 = parameter0;
        // The new skill level becomes the second parameter, e.g. 4 sends "4레벨"; the hero index is
        // the first and the skill index is not part of the event.
        string parameter2 = level + "레벨";

        TapjoyUnity.Tapjoy.TrackEvent(category, eventName, parameter1, parameter2, 1);
    }

    /// <summary>
    /// 40. 영웅에 착용 Track
    /// </summary>
    public static void TrackEquipmentPut(string heroIndex, string equipmentIndex)
    {
        if (!Application.isMobilePlatform || !MyAuthInfo.Instance.IsStoveAccountType())
        {
            return;
        }

        string parameter0 = heroIndex;

        string category = ConvertToString(MyEnum.TapjoyCategory.EquipmentAndEnhancement);
        string eventName = ConvertToString(MyEnum.TapjoyEvent.EquipmentPut);
        string parameter1 = parameter0;
        // The grade is read through GetEquipmentStatInfo as an integer and suffixed with "성", e.g.
        // 5 becomes "5성"; the equipment index only serves this lookup.
        string parameter2 = TableUtils.Tables.EquipmentInfo.GetEquipmentStatInfo(equipmentIndex)["EvolveGrade"].AsInt + "성";
        TapjoyUnity.Tapjoy.TrackEvent(category, eventName, parameter1, parameter2, 1);
    }

    /// <summary>
    /// 45. 캠패인 결과씬으로 돌아갈 때
    /// </summary>
    public static void TrackCampaignResult(string pveGameIndex, bool win)
    {
        if (!Application.isMobilePlatform || !MyAuthInfo.Instance.IsStoveAccountType())
        {
            return;
        }

        // Result trackers share one shape: a context label, the result text, and both joined by an
        // underscore as the third parameter, all under the Contents category.
        string resultString = win ? "승리" : "패배";
        string category = ConvertToString(MyEnum.TapjoyCategory.Contents);
        string eventName = ConvertToString(MyEnum.TapjoyEvent.Campaign);
        string parameter1 = pveGameIndex;
        string parameter2 = resultString;
        // Campaign stage "1-3" won gives "1-3_승리"; a loss gives "1-3_패배".
        string parameter3 = string.Format("{0}_{1}", pveGameIndex, resultString);
        TapjoyUnity.Tapjoy.TrackEvent(category, eventName, parameter1, parameter2, parameter3, 1, null, 0, null, 0);
    }

    /// <summary>
    /// 46. 시공의균열 결과씬으로 돌아갈 때
    /// </summary>
    public static void TrackTimeRiftResult(string pveGameIndex, bool win)
    {
        if (!Application.isMobilePlatform || !MyAuthInfo.Instance.IsStoveAccountType())
        {
            return;
        }

        string resultString = win ? "승리" : "패배";
        string category = ConvertToString(MyEnum.TapjoyCategory.Contents);
        string eventName = ConvertToString(MyEnum.TapjoyEvent.TimeRift);
        string parameter1 = pveGameIndex;
        string parameter2 = resultString;
        // Same layout as the campaign result, keyed by the game index of the rift stage.
        string parameter3 = string.Format("{0}_{1}", pveGameIndex, resultString);
        TapjoyUnity.Tapjoy.TrackEvent(category, eventName, parameter1, parameter2, parameter3, 1, null, 0, null, 0);
    }

    /// <summary>
    /// 47. 마법의탑 결과씬으로 돌아갈 때
    /// </summary>
    public static void TrackMagicTowerResult(int floor, bool win)
    {
        if (!Application.isMobilePlatform || !MyAuthInfo.Instance.IsStoveAccountType())
        {
            return;
        }

        string resultString = win ? "승리" : "패배";
        string category = ConvertToString(MyEnum.TapjoyCategory.Contents);
        string eventName = ConvertToString(MyEnum.TapjoyEvent.MagicTower);
        string parameter1 = floor + "층";
        string parameter2 = resultString;
        // Built from the floor label, not the raw number: floor 12 won gives "12층_승리".
        string parameter3 = string.Format("{0}_{1}", parameter1, resultString);
        TapjoyUnity.Tapjoy.TrackEvent(category, eventName, parameter1, parameter2, parameter3, 1, null, 0, null, 0);
    }

    /// <summary>
    /// 48. 결투장 결과씬으로 돌아갈 때
    /// </summary>
    public static void TrackArenaResult(bool win)
    {
        if (!Application.isMobilePlatform || !MyAuthInfo.Instance.IsStoveAccountType())
        {
            return;
        }

        string resultString = win ? "승리" : "패배";
        // Arena, skirmish, castle and random arena results are keyed by the player's current level
        // read at call time, not by a stage, e.g. "30레벨_패배".
        string level = MyAccountInfo.Instance.Level.Value + "레벨";
        string category = ConvertToString(MyEnum.TapjoyCategory.Contents);
        string eventName = ConvertToString(MyEnum.TapjoyEvent.Arena);
        string parameter1 = level;
        string parameter2 = resultString;
        string parameter3 = string.Format("{0}_{1}", level, resultString);
        TapjoyUnity.Tapjoy.TrackEvent(category, eventName, parameter1, parameter2, parameter3, 1, null, 0, null, 0);
    }

    /// <summary>
    /// 49. 점령전 결과씬으로 돌아갈 때
    /// </summary>
    public static void TrackSkirmishResult(bool win)
    {
        if (!Application.isMobilePlatform || !MyAuthInfo.Instance.IsStoveAccountType())
        {
            return;
        }

        string resultString = win ? "승리" : "패배";
        // Uses the same current-level key as the arena result, so the two differ only in event
        // name.
        string level = MyAccountInfo.Instance.Level.Value + "레벨";
        string category = ConvertToString(MyEnum.TapjoyCategory.Contents);
        string eventName = ConvertToString(MyEnum.TapjoyEvent.Skirmish);
        string parameter1 = level;
        string parameter2 = resultString;
        string parameter3 = string.Format("{0}_{1}", level, resultString);
        TapjoyUnity.Tapjoy.TrackEvent(category, eventName, parameter1, parameter2, parameter3, 1, null, 0, null, 0);
    }

    /// <summary>
    /// 50. 성벽 방어 결과씬으로 돌아갈 때
    /// </summary>
    public static void TrackRampartResult(string pveGameIndex, bool win)
    {
        if (!Application.isMobilePlatform || !MyAuthInfo.Instance.IsStoveAccountType())
        {
            return;
        }

        string resultString = win ? "승리" : "패배";
        string category = ConvertToString(MyEnum.TapjoyCategory.Contents);
        string eventName = ConvertToString(MyEnum.TapjoyEvent.Rampart);
        string parameter1 = pveGameIndex;
        string parameter2 = resultString;
        // Rampart results are keyed by the game index, like campaign and time rift.
        string parameter3 = string.Format("{0}_{1}", pveGameIndex, resultString);
        TapjoyUnity.Tapjoy.TrackEvent(category, eventName, parameter1, parameter2, parameter3, 1, null, 0, null, 0);
    }

    /// <summary>
    /// 51. 공성전 결과씬으로 돌아갈 때
    /// </summary>
    public static void TrackCastleResult(bool win)
    {
        if (!Application.isMobilePlatform || !MyAuthInfo.Instance.IsStoveAccountType())
        {
            return;
        }

        string resultString = win ? "승리" : "패배";
        // The level is read when the result is reported, so a level-up earlier in the same flow is
        // already included.
        string level = MyAccountInfo.Instance.Level.Value + "레벨";
        string category = ConvertToString(MyEnum.TapjoyCategory.Contents);
        string eventName = ConvertToString(MyEnum.TapjoyEvent.Castle);
        string parameter1 = level;
        string parameter2 = resultString;
        string parameter3 = string.Format("{0}_{1}", level, resultString);
        TapjoyUnity.Tapjoy.TrackEvent(category, eventName, parameter1, parameter2, parameter3, 1, null, 0, null, 0);
    }

    /// <summary>
    /// 52. 난투장 결과씬으로 돌아갈 때
    /// </summary>
    public static void TrackRandomArenaResult(bool win)
    {
        if (!Application.isMobilePlatform || !MyAuthInfo.Instance.IsStoveAccountType())
        {
            return;
        }

        string resultString = win ? "승리" : "패배";
        // Same level-keyed layout as arena and castle; only the event name differs.
        string level = MyAccountInfo.Instance.Level.Value + "레벨";
        string category = ConvertToString(MyEnum.TapjoyCategory.Contents);
        string eventName = ConvertToString(MyEnum.TapjoyEvent.RandomArena);
        string parameter1 = level;
        string parameter2 = resultString;
        string parameter3 = string.Format("{0}_{1}", level, resultString);
        TapjoyUnity.Tapjoy.TrackEvent(category, eventName, parameter1, parameter2, parameter3, 1, null, 0, null, 0);
    }

    /// <summary>
    /// 53. 정글 - 팀정보확인/캠패인결과씬
    /// </summary>
    public static void TrackJungleResult(int teamNumber, bool startOrUnlock)
    {
        if (!Application.isMobilePlatform || !MyAuthInfo.Instance.IsStoveAccountType())
        {
            return;
        }

        // Team 3 gives "정글 3단계"; true means the "탐험" text and false the "개방" text, so a call with
        // (3, true) sends "정글 3단계_탐험" as the third parameter.
        string jungleTeam = string.Format("정글 {0}단계", teamNumber);
        string resultString = startOrUnlock ? "탐험" : "개방";
        string category = ConvertToString(MyEnum.TapjoyCategory.Contents);
        string eventName = ConvertToString(MyEnum.TapjoyEvent.Jungle);
        string parameter1 = jungleTeam;
        string parameter2 = resultString;
        string parameter3 = string.Format("{0}_{1}", jungleTeam, resultString);
        TapjoyUnity.Tapjoy.TrackEvent(category, eventName, parameter1, parameter2, parameter3, 1, null, 0, null, 0);
    }

    /// <summary>
    /// 길드탭에서 액션 일어날 때
    /// </summary>
    public static void TrackGuildActivity(int level, string activity)
    {
        if (!Application.isMobilePlatform || !MyAuthInfo.Instance.IsStoveAccountType())
        {
            return;
        }

        string category = ConvertToString(MyEnum.TapjoyCategory.Social);
        string eventName = ConvertToString(MyEnum.TapjoyEvent.GuildActivity);
        // Guild events send the level label first, a null second parameter and the caller's
        // activity text in the third slot.
        string parameter1 = level + "레벨";
        string parameter2 = activity;
        TapjoyUnity.Tapjoy.TrackEvent(category, eventName, parameter1, null, parameter2, 1, null, 0, null, 0);
    }

    /// <summary>
    /// 54. 가이드 완료
    /// </summary>
    public static void TrackGuideComplete(string guideIndex)
    {
        if (!Application.isMobilePlatform || !MyAuthInfo.Instance.IsStoveAccountType())
        {
            return;
        }

        string category = ConvertToString(MyEnum.TapjoyCategory.Guide);
        // The guide index itself becomes the event name, so each guide is reported as its own
        // event under the Guide category with value 1.
        string eventName = guideIndex;
        TapjoyUnity.Tapjoy.TrackEvent(category, eventName, 1);
    }

    /// <summary>
    /// 랜덤 상점 구매
    /// </summary>
    public static void TrackBuySpecialShop(int level, string specialShopProductType, string specialShopProductIndex)
    {
        if (!Application.isMobilePlatform || !MyAuthInfo.Instance.IsStoveAccountType())
        {
            return;
        }

        string category = ConvertToString(MyEnum.TapjoyCategory.Shop);
        string eventName = ConvertToString(MyEnum.TapjoyEvent.SpecialShop);
        // Random shop purchases carry the player level label, then the product type and product
        // index as the second and third parameters.
        string parameter1 = level + "레벨";
        string parameter2 = specialShopProductType;
        string parameter3 = specialShopProductIndex;
        TapjoyUnity.Tapjoy.TrackEvent(category, eventName, parameter1, parameter2, parameter3, 1, null, 0, null, 0);
    }

    /// <summary>
    /// 의상 상점 구매
    /// </summary>
    public static void TrackBuyCostumeShop(int level, string shopProductIndex)
    {
        if (!Application.isMobilePlatform || !MyAuthInfo.Instance.IsStoveAccountType())
        {
            return;
        }

        string category = ConvertToString(MyEnum.TapjoyCategory.Shop);
        string eventName = ConvertToString(MyEnum.TapjoyEvent.CostumeShop);
        string parameter1 = level + "레벨";
        string parameter2 = shopProductIndex;
        // Costume purchases leave the second parameter null and put the product index third,
        // matching the guild event layout.
        TapjoyUnity.Tapjoy.TrackEvent(category, eventName, parameter1, null, parameter2, 1, null, 0, null, 0);
    }

    /// <summary>
    /// 종합 상점에서 구매
    /// </summary>
    public static void TrackBuyNormalShop(string shopIndex, string shopProductIndex)
    {
        if (!Application.isMobilePlatform || !MyAuthInfo.Instance.IsStoveAccountType())
        {
            return;
        }

        string category = ConvertToString(MyEnum.TapjoyCategory.Shop);
        string eventName = ConvertToString(MyEnum.TapjoyEvent.NormalShop);
        string parameter1 = shopIndex;
        string parameter2 = shopProductIndex;
        // The shop index is the first parameter, so purchases of the same product from different
        // shops stay apart in reports.
        TapjoyUnity.Tapjoy.TrackEvent(category, eventName, parameter1, null, parameter2, 1, null, 0, null, 0);
    }
}
