/*
 * Wraps the UTNotifications library for local push notifications, the app icon badge and the list
 * of scheduled alerts. After login it subscribes to the account's stamina, jungle, summon temple
 * and campaign data, and calls RefreshAllNotifications at once and whenever a subscription fires.
 * Each refresh cancels every scheduled notification and counts the rewards that are ready now to
 * set the badge. It then lists each upcoming one with its remaining seconds, sorts them soonest
 * first, and schedules them with rising badge numbers, subject to the push settings. Most wrappers
 * return early in the editor, and deleting auth clears everything.
 */
using SimpleJSON;
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;

/// <summary>
/// UTNotificationsManager.LastPostedSchedules에서 남은 스케줄을 확인할 수 있다.
/// 푸시 테스트를 하려면, 특정 알림이 남은 시간을 100초정도로 변경하고 RefreshAllNotifications()를 콘솔에서 실행 또는 RefreshAllNotifications()를 코드에서 호출하면 된다.
/// RefreshAllNotifications()를 호출하면 기존에 등록된 예약 알림을 취소하고 조건에 만족하는 알림을 다시 예약한다.
/// 최대한 알림을 한곳에서 관리하기 위해서, 예약 알림 등록을 RefreshAllNotifications() 내부에서만 하고있다. 
/// </summary>
public class UTNotificationsManager : MonoBehaviourSingleton<UTNotificationsManager>
{
    protected override bool DontDestroy { get { return true; } }

    /// <summary>
    /// Rebuilt on every refresh: one entry per upcoming alert with RemainingSeconds, Type,
    /// ProfileType, Param0 and BadgeNumber. Only entries that were actually scheduled get
    /// WillPostAt.
    /// </summary>
    public List<JSONNode> LastPostedSchedules = new List<JSONNode>();

    /// <summary>
    /// Cleared on each login, so repeated logins do not pile up duplicate subscriptions.
    /// </summary>
    private CompositeDisposable _disposable = new CompositeDisposable();

    protected override void Awake()
    {
        base.Awake();
    }

    void Start()
    {
        Initialize();
    }

    void OnEnable()
    {
        // 로그인 이후에 호출됨 
        MyAccountInfo.LoginResultHandler += OnLoginResult;

        MyAuthInfo.AuthDeletedHandler += OnAuthDeleted;
    }

    void OnDisable()
    {
        MyAccountInfo.LoginResultHandler -= OnLoginResult;

        MyAuthInfo.AuthDeletedHandler -= OnAuthDeleted;
    }

    void OnLoginResult(SimpleJSON.JSONNode jData)
    {
        _disposable.Clear();

        // 스태미너 회복까지 남은 시간 알림 업데이트
        MyAccountInfo.Instance.Stamina.Subscribe(_ =>
        {
            RefreshAllNotifications();
        })
        .AddTo(_disposable);

        // 각종 보상이 활성화된 시점에 알림 업데이트
        MyAccountInfo.Instance.JungleInfo.Subscribe(_ =>
        {
            RefreshAllNotifications();
        })
        .AddTo(_disposable);

        // 무료 소환이 활성화된 시점에 알림 업데이트
        MyAccountInfo.Instance.SummonTemple.Subscribe(_ =>
        {
            RefreshAllNotifications();
        })
        .AddTo(_disposable);

        // 특별출석부 보상 수령가능시 알림 업데이트
        MyAccountInfo.Instance.CampaignProgress.Subscribe(_ =>
        {
            RefreshAllNotifications();
        })
        .AddTo(_disposable);

        RefreshAllNotifications();
    }

    private void OnAuthDeleted()
    {
        if (Application.isEditor)
            return;

        // Runs only outside the editor. It cancels pending alerts, hides any that are shown and
        // sets the icon badge to 0.
        CancelAllNotifications();
        HideAllNotifications(); // 현재 게임에 접속중이면 보이는 알림 숨김
        UTNotifications.Manager.Instance.SetBadge(0); // 앱 아이콘에서 알림 아이콘 숨김
    }

    /// <summary>
    /// 앱 아이콘 우상단의 뱃지를 0으로 변경한다.
    /// </summary>
    public void RemoveAllBadge()
    {
        if (Application.isEditor)
            return;

        UTNotifications.Manager.Instance.SetBadge(0);
    }

    protected void Initialize()
    {
        if (Application.isEditor)
            return;

        // initialize with default parameters
        var m = UTNotifications.Manager.Instance;
        // The returned flag is only logged.
        bool launchedWithLocal = m.Initialize(true, 0, false);
        
        Debug.Log("UTNotifications Initialize: " + launchedWithLocal);
    }

    /// <summary>
    /// Returning true keeps each caller's badge number unchanged and lets RefreshAllNotifications
    /// write the badge count.
    /// </summary>
    private static bool IsUseBadgeNumber()
    {
        // 로컬 알림 프로파일에 뱃지 설정을 넣어주면, 알림 식별표시 숫자가 표출됨.
        // 뱃지 숫자를 사용하지 않고 빨간색 느낌표 식별표시만 사용하고 싶어서, 별도의 추가적인 프로파일 유형과 같은 코드 중복 로직에 대한 리팩토링을 하는 대신 아래처럼 구현함
        return true;
    }

    private static string GetProfileName(MyEnum.LocalNotificationType localNotificationType)
    {
        return localNotificationType.ToString() + "_profile";
    }

    public static void PostLocalNotification(MyEnum.LocalNotificationProfileType localNotificationProfileType, string title, string text, int badgeNumber = -1, string param0 = "")
    {
        if (Application.isEditor)
            return;

        if (IsUseBadgeNumber() == false)
        {
            badgeNumber = 1;
        }

        // 동일한 notificationId 인 경우 해당 알림을 덮어씌움
        int id = (localNotificationProfileType.ToString() + param0).GetHashCode();
        // For example, the Stamina profile type becomes "stamina_profile".
        string profile = localNotificationProfileType.ToString().ToLower() + "_profile"; // __simpleIcon_profile

        UTNotifications.Manager.Instance.PostLocalNotification(title, text, id, null, profile, badgeNumber);
    }

    public static void ScheduleNotification(MyEnum.LocalNotificationProfileType localNotificationProfileType, string title, string text, int afterXXXSeconds, int badgeNumber = -1, string param0 = "")
    {
        if (Application.isEditor)
            return;

        if (IsUseBadgeNumber() == false)
        {
            badgeNumber = 1;
        }

        // 동일한 notificationId 인 경우 해당 알림을 덮어씌움
        int id = (localNotificationProfileType.ToString() + param0).GetHashCode();
        string profile = localNotificationProfileType.ToString().ToLower() + "_profile"; // __simpleIcon_profile
        UTNotifications.Manager.Instance.ScheduleNotification(afterXXXSeconds, title, text, id, null, profile, badgeNumber);
    }

    public static void ScheduleNotificationRepeating(MyEnum.LocalNotificationProfileType localNotificationProfileType, string title, string text, int afterXXXSeconds, int intervalSeconds, int badgeNumber = -1, string param0 = "")
    {
        if (Application.isEditor)
            return;

        if (IsUseBadgeNumber() == false)
        {
            badgeNumber = 1;
        }

        // 동일한 notificationId 인 경우 해당 알림을 덮어씌움
        int id = (localNotificationProfileType.ToString() + param0).GetHashCode();
        string profile = localNotificationProfileType.ToString().ToLower() + "_profile"; // __simpleIcon_profile
        // The first alert fires at local time now plus afterXXXSeconds, then repeats every
        // intervalSeconds.
        UTNotifications.Manager.Instance.ScheduleNotificationRepeating(System.DateTime.Now.AddSeconds(afterXXXSeconds), intervalSeconds, title, text, id, null, profile, badgeNumber);
    }

    /// <summary>
    /// 현재 화면에 와있는 알림을 숨긴다.
    /// </summary>
    public static void HideAllNotifications()
    {
        if (Application.isEditor)
            return;

        UTNotifications.Manager.Instance.HideAllNotifications();
    }

    public static void CancelAllNotifications()
    {
        if (Application.isEditor)
            return;

        UTNotifications.Manager.Instance.CancelAllNotifications();
    }

    public void RefreshAllNotifications()
    {
        // Cancelling everything first means only the alerts rescheduled below stay pending.
        CancelAllNotifications();

        int badgeCount = 0;

        // 배지 갯수 설정
        foreach (MyEnum.LocalNotificationType localNotificationType in Enum.GetValues(typeof(MyEnum.LocalNotificationType)))
        {
            if (LocalNotificationSettingPopup.GetBool(localNotificationType) == false)
                continue;

            switch (localNotificationType)
            {
                case MyEnum.LocalNotificationType.Jungle:
                    JSONArray jungleInfoList = MyAccountInfo.Instance.JungleInfo.Value["Teams"].AsArray;
                    for (int i = 0; i < jungleInfoList.Count; i++)
                    {
                        if (Util.IsJungleTeamRewardEnabled(jungleInfoList[i]))
                        {
                            badgeCount++;
                        }
                    }
                    break;

                case MyEnum.LocalNotificationType.Stamina:
                    // Stamina counts as ready once it reaches the refill limit for the current
                    // level.
                    int staminaLimit = TableUtils.Tables.UserLevelInfo.Get(MyAccountInfo.Instance.Level.Value)["StaminaRefillLimit"].AsInt;
                    int stamina = MyAccountInfo.Instance.Stamina.Value;
                    if (stamina >= staminaLimit)
                    {
                        badgeCount++;
                    }
                    break;

                case MyEnum.LocalNotificationType.Summon:
                    // A locked summon temple adds nothing.
                    if (MenuConfigManager.Instance.CheckUnlockCondition("SummonTemple", false) == false)
                    {
                        break;
                    }

                    if (MyAccountInfo.Instance.IsAbleToSummonFree("SingleHeroTemple_MagicGem"))
                    {
                        badgeCount++;
                    }
                    break;

                case MyEnum.LocalNotificationType.TimeReward:
                    var infoList = TableUtils.Tables.TimeRewardInfo.GetCurrentNextInfo();
                    JSONNode currentInfo = infoList[0];
                    JSONNode nextInfo = infoList[1];
                    var isReceiveableReward = TableUtils.Tables.TimeRewardInfo.IsReceiveableReward(currentInfo);
                    if (isReceiveableReward)
                    {
                        badgeCount++;
                    }
                    break;

                default:
                    Debug.LogError("" + localNotificationType.ToString());
                    break;
            }
        }

        // Even when the badge is not set, badgeCount is still the starting point for the scheduled
        // badge numbers below.
        if (Application.isEditor == false && IsUseBadgeNumber())
        {
            UTNotifications.Manager.Instance.SetBadge(badgeCount);
        }

        // 알림 재등록
        LastPostedSchedules.Clear();

        // 리스트 모으기
        Action<TimeSpan, MyEnum.LocalNotificationType, MyEnum.LocalNotificationProfileType, string> addScheduleInfo = (remainingTs, type, profileType, param0) =>
        {
            var info = new JSONClass();
            // Rounds up, so 90.2 seconds is stored as 91.
            info["RemainingSeconds"].AsInt = (int)Math.Ceiling(remainingTs.TotalSeconds);
            info["Type"] = type.ToString();
            info["ProfileType"] = profileType.ToString();
            info["Param0"] = param0;
            this.LastPostedSchedules.Add(info);
        };

        foreach (MyEnum.LocalNotificationType localNotificationType in Enum.GetValues(typeof(MyEnum.LocalNotificationType)))
        {
            if (LocalNotificationSettingPopup.GetBool(localNotificationType) == false)
                continue;

            switch (localNotificationType)
            {
                case MyEnum.LocalNotificationType.Jungle:
                    JSONArray jungleInfoList = MyAccountInfo.Instance.JungleInfo.Value["Teams"].AsArray;
                    for (int i = 0; i < jungleInfoList.Count; i++)
                    {
                        TimeSpan remainingTs = Util.GetJungleTeamRewardRemainingTime(jungleInfoList[i]);
                        if (remainingTs > TimeSpan.Zero)
                        {
                            // TeamNumber counts from 1, so team 1 maps to the profile named
                            // "Jungle0". Enum.Parse throws when no member has that name, so every
                            // team number needs a matching profile.
                            int itemIndex = jungleInfoList[i]["TeamNumber"].AsInt - 1;
                            var profileType = (MyEnum.LocalNotificationProfileType)Enum.Parse(typeof(MyEnum.LocalNotificationProfileType), "Jungle" + itemIndex);
                            addScheduleInfo(remainingTs, localNotificationType, profileType, jungleInfoList[i]["TeamNumber"].Value);
                        }
                    }
                    break;

                case MyEnum.LocalNotificationType.Stamina:
                    int staminaLimit = TableUtils.Tables.UserLevelInfo.Get(MyAccountInfo.Instance.Level.Value)["StaminaRefillLimit"].AsInt;
                    int stamina = MyAccountInfo.Instance.Stamina.Value;
                    if (stamina < staminaLimit)
                    {
                        int remainingCount = staminaLimit - stamina;
                        // Full stamina comes missing points times refill seconds after
                        // StaminaRefilledAt. With a limit of 50, stamina of 47 and 300 seconds per
                        // point, that is 900 seconds after the last refill.
                        DateTime refillTime = MyAccountInfo.Instance.StaminaRefilledAt.AddSeconds(TableUtils.Tables.UserConfigInfo.GetInt("StaminaRefillSeconds") * remainingCount);
                        TimeSpan remainingTs = TimeManager.GetLeftServerTimeFromLocalTimeTo(refillTime);
                        addScheduleInfo(remainingTs, localNotificationType, MyEnum.LocalNotificationProfileType.Stamina, string.Empty);
                    }
                    break;

                case MyEnum.LocalNotificationType.Summon:
                    JSONNode freeSummonInfo = JSONManager.GetSJObject("SummonTempleInfo", true)["SingleHeroTemple_MagicGem"];

                    TimeSpan summonRemainingTs = TimeSpan.Zero;
                    // Scheduled only when the temple is unlocked and the free summon becomes
                    // available later; the wait comes back through summonRemainingTs.
                    if (MenuConfigManager.Instance.CheckUnlockCondition("SummonTemple", false) == true && MyAccountInfo.GetFreeSummonState(freeSummonInfo, ref summonRemainingTs) == MyEnum.FreeSummonState.EnableAfterTime)
                    {
                        addScheduleInfo(summonRemainingTs, localNotificationType, MyEnum.LocalNotificationProfileType.Summon, string.Empty);
                    }
                    break;

                case MyEnum.LocalNotificationType.TimeReward:
                    var infoList = TableUtils.Tables.TimeRewardInfo.GetCurrentNextInfo();
                    JSONNode currentInfo = infoList[0];
                    JSONNode nextInfo = infoList[1];

                    // The next slot's StartTime is a time of day. If it has already passed on the
                    // server clock, it moves to tomorrow: a noon start checked at 15:00 schedules
                    // 21 hours ahead.
                    CMDateTime reoperRewardTime = CMDateTime.ParseFromHHMMSS(nextInfo["StartTime"].Value, false);
                    if (reoperRewardTime < CMDateTime.ServerNow)
                    {
                        reoperRewardTime = reoperRewardTime.AddDays(1);
                    }

                    TimeSpan timeRewardRemainingTs = reoperRewardTime.GetLeftTimeSpan(true);
                    addScheduleInfo(timeRewardRemainingTs, localNotificationType, MyEnum.LocalNotificationProfileType.TimeReward, string.Empty);
                    break;

                default:
                    // Logs enum values that have no case; they add no alert.
                    Debug.LogError("" + localNotificationType.ToString());
                    break;
            }
        }

        // 리스트 정렬
        LastPostedSchedules = LastPostedSchedules.OrderBy(info => info["RemainingSeconds"].AsInt).ToList();

        bool used = MyAccountInfo.Instance.GetStoveMemberPushInfo();
        bool usedNight = MyAccountInfo.Instance.GetStoveMemberPushNightInfo();

        // 예약 알림
        for (int i = 0; i < LastPostedSchedules.Count; ++i)
        {
            JSONNode info = LastPostedSchedules[i];
            // Numbering continues from the ready count. With 3 ready now, the scheduled alerts get
            // 4, 5 and so on. Entries skipped below still use up a number.
            info["BadgeNumber"].AsInt = ++badgeCount;
            DateTime willPostAt = DateTime.Now.AddSeconds(info["RemainingSeconds"].AsInt);

            // With pushes turned off, nothing is scheduled, but the list and its badge numbers are
            // still filled in.
            if(used == false)
            {
                continue;
            }

            // Without night consent, alerts due from 21:00 to 07:59 local time are skipped; one
            // due at 22:30 is dropped.
            if(usedNight == false && (willPostAt.Hour >= 21 || willPostAt.Hour < 8))
            {
                continue;
            }

            info["WillPostAt"] = willPostAt.ToString("yyyy-MM-dd HH:mm:ss");
            string capturedType = info["Type"].Value;
            string capturedProfileType = info["ProfileType"].Value;
            // Title and text come from the LocalNotificationInfo table, keyed by the type name,
            // and are run through translation before posting.
            JSONNode localNotificationInfo = JSONManager.GetSJObject("LocalNotificationInfo", true)[capturedType];
            string title = UnityEngine.UI.CustomText.translateText(localNotificationInfo["Title"].Value);
            string text = UnityEngine.UI.CustomText.translateText(localNotificationInfo["Text"].Value);
            var profileType = (MyEnum.LocalNotificationProfileType)Enum.Parse(typeof(MyEnum.LocalNotificationProfileType), capturedProfileType);
            ScheduleNotification(profileType, title, text, info["RemainingSeconds"].AsInt, info["BadgeNumber"].AsInt, info["Param0"].Value);
        }
    }
}
