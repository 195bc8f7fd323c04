using System;
using System.Collections.Generic;
using System.Text;
using BestHTTP;
using SimpleJSON;
using UniRx;
using UnityEngine;

// HTTPNetworkManager의 통신부: 요청, 응답 해석, 에러 처리와 각 컨텐츠별 요청.
public partial class HTTPNetworkManager
{
    public delegate void StartMatchSuccessDelegate(JSONNode jData);
    public event StartMatchSuccessDelegate StartMatchSuccessHandler;

    public static MyEnum.WorldType WorldType = MyEnum.WorldType.Korean;
    public const float PingIntervalSeconds = 60f;

    private readonly CompositeDisposable _disposableTimerCheckAttend = new CompositeDisposable();
    private DateTime _lastWorldJobEventRefreshedTime = DateTime.MinValue;
    private bool _waitForAttendRequest;
    private int _waitingCount;
    private readonly SerialDisposable _waitingTimer = new SerialDisposable();

    protected override bool DontDestroy { get { return true; } }

    // 서버 주소: 환경 설정 GAME_SERVER_URL, 없으면 PlayerPrefs "GameServerUrl", 없으면 이 기기.
    public string GetAuthHost()
    {
        string host = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
        if (string.IsNullOrEmpty(host))
            host = PlayerPrefs.GetString("GameServerUrl", "http://127.0.0.1:18480");
        return host.TrimEnd('/');
    }

    public IObservable<JSONNode> Request(string uri, HTTPMethods method, JSONNode jParams = null, bool showWaiting = true, bool ignoreError = false, bool applyChangedData = true)
    {
        return Request(uri, method, MyEnum.TapjoyWhence.NoTrack, jParams, showWaiting, ignoreError, applyChangedData);
    }

    // 응답은 메인 스레드에서 한 번 전달되고 완료된다. 실패(연결 실패, 2xx 이외, ErrorCode 포함)는 OnError로 HTTPNetworkException을 전달한다.
    public IObservable<JSONNode> Request(string uri, HTTPMethods method, MyEnum.TapjoyWhence whence, JSONNode jParams = null, bool showWaiting = true, bool ignoreError = false, bool applyChangedData = true)
    {
        return Observable.Create<JSONNode>(observer =>
        {
            Developer.Log(TFC_LOG.PACKET, () => method + " " + uri + " " + (jParams == null ? "" : jParams.ToString()));
            if (showWaiting)
                HoldWaiting();
            HTTPRequest request = Send(new Uri(uri.StartsWith("http") ? uri : GetAuthHost() + uri), method, jParams, (req, res) =>
            {
                if (showWaiting)
                    ReleaseWaiting();
                JSONNode jData;
                HTTPNetworkException error = ReadAnswer(uri, req, res, out jData);
                if (error != null)
                {
                    Developer.Log(TFC_LOG.PACKET, () => "HTTPNetworkManager::Request failed " + uri + " " + error.ErrorCode + " " + error.Message);
                    if (ignoreError)
                        observer.OnCompleted();
                    else
                        observer.OnError(error);
                    return;
                }
                if (applyChangedData && jData.ContainsKey("ChangedData"))
                    MonoBehaviourSingleton<MyAccountInfo>.Instance.ApplyChangedData(jData["ChangedData"], whence);
                observer.OnNext(jData);
                observer.OnCompleted();
            });
            return Disposable.Create(() =>
            {
                if (request.State == HTTPRequestStates.Processing)
                {
                    request.Callback = null;
                    request.Abort();
                    if (showWaiting)
                        ReleaseWaiting();
                }
            });
        });
    }

    // 응답을 기다리는 요청이 LoadingScreenHolder.DelayBeforeShowWaitingTimer(ms)보다 오래 걸리면 대기 화면을 보인다.
    private void HoldWaiting()
    {
        if (_waitingCount++ == 0)
            _waitingTimer.Disposable = Observable.Timer(TimeSpan.FromMilliseconds(LoadingScreenHolder.DelayBeforeShowWaitingTimer), Scheduler.MainThreadIgnoreTimeScale)
                .Subscribe(_ =>
                {
                    if (MonoBehaviourSingleton<LoadingScreenHolder>.Instance.LoadingScreen != null)
                        MonoBehaviourSingleton<LoadingScreenHolder>.Instance.LoadingScreen.SetActive(true);
                });
    }

    private void ReleaseWaiting()
    {
        if (_waitingCount == 0 || --_waitingCount > 0)
            return;
        _waitingTimer.Disposable = null;
        if (MonoBehaviourSingleton<LoadingScreenHolder>.IsCreated() && MonoBehaviourSingleton<LoadingScreenHolder>.Instance.LoadingScreen != null)
            MonoBehaviourSingleton<LoadingScreenHolder>.Instance.Hide();
    }

    private static HTTPNetworkException ReadAnswer(string uri, HTTPRequest req, HTTPResponse res, out JSONNode jData)
    {
        jData = null;
        if (res == null)
            return new HTTPNetworkException(uri, "NoResponse", req.Exception != null ? req.Exception.Message : req.State.ToString());
        try
        {
            jData = string.IsNullOrEmpty(res.DataAsText) ? new JSONClass() : JSON.Parse(res.DataAsText);
        }
        catch (Exception e)
        {
            return new HTTPNetworkException(uri, "InvalidResponse", e.Message);
        }
        if (jData.ContainsKey("ErrorCode"))
            return new HTTPNetworkException(uri, jData["ErrorCode"].Value, jData["Message"].Value);
        if (!res.IsSuccess)
            return new HTTPNetworkException(uri, res.StatusCode.ToString(), res.Message);
        return null;
    }

    public HTTPRequest Send(Uri uri, HTTPMethods method, JSONNode jParams, OnRequestFinishedDelegate callback)
    {
        var request = new HTTPRequest(uri, method, callback);
        request.SetHeader("Content-Type", "application/json");
        if (!string.IsNullOrEmpty(MyAuthInfo.AccountId))
        {
            request.SetHeader("AccountId", MyAuthInfo.AccountId);
            request.SetHeader("At", MyAuthInfo.At);
            request.SetHeader("Code", MyAuthInfo.Code);
        }
        if (method != HTTPMethods.Get)
            request.RawData = Encoding.UTF8.GetBytes(jParams == null ? "{}" : jParams.ToString());
        return request.Send();
    }

    public void ProcessRequestError(Exception e)
    {
        var error = e as HTTPNetworkException;
        Debug.LogWarning("HTTPNetworkManager::ProcessRequestError " + (error != null ? error.Uri + " " + error.ErrorCode + " " + error.Message : e.ToString()));
        if (error == null || error.ErrorCode == "NoResponse")
            MonoBehaviourSingleton<DialogManager>.Instance.CreateMessage("GameDisconnected");
        else
            MonoBehaviourSingleton<DialogManager>.Instance.CreateMessage("nw_" + error.ErrorCode);
    }

    public void SendClientLog(string nickname, RuntimePlatform platform, string clientVersion, LogType logType, string condition, string stackTrace)
    {
        JSONNode jParams = new JSONClass();
        jParams["Nickname"] = nickname;
        jParams["Platform"] = platform.ToString();
        jParams["ClientVersion"] = clientVersion;
        jParams["LogType"] = logType.ToString();
        jParams["Condition"] = condition;
        jParams["StackTrace"] = stackTrace;
        Request("/client-log", HTTPMethods.Post, jParams, false, true).Subscribe();
    }

    // Login: Stove 인증 이후 서버 시각을 먼저 맞추고(계정의 시간 계산이 서버 시계를 따르도록) 계정 정보를 받는다.
    public IObservable<JSONNode> Login_AsObservable()
    {
        JSONNode jParams = new JSONClass();
        jParams["WorldId"] = MyAuthInfo.WorldId;
        IObservable<JSONNode> login = Request("/user/login", HTTPMethods.Post, jParams, true, false, false)
            .Do(data =>
            {
                MonoBehaviourSingleton<MyAccountInfo>.Instance.SetMyAccount(data);
                MonoBehaviourSingleton<MyAccountInfo>.Instance.GetAllEventShop(null);   // the lobby's event shops, once the account's time events are known
                StopAllCoroutines();
                StartCoroutine(LongIntervalCoroutine());
            }, ProcessRequestError);
        return Observable.Create<JSONNode>(observer =>
        {
            var subscription = new SerialDisposable();
            subscription.Disposable = Latency_AsObservable().Subscribe(_ => { }, () => subscription.Disposable = login.Subscribe(observer));
            return subscription;
        });
    }

    public IObservable<JSONNode> Latency_AsObservable()
    {
        return Request("/user/time", HTTPMethods.Get, null, false, true)
            .Do(data => CMDateTime.SetServerTime(data["Time"].Value));
    }

    private IObservable<JSONNode> Post(string uri, JSONNode jParams = null)
    {
        return Request(uri, HTTPMethods.Post, jParams).Do(_ => { }, ProcessRequestError);
    }

    private IObservable<JSONNode> PostReward(string uri, string title, JSONNode jParams, string addBySomeWhere)
    {
        return Request(uri, HTTPMethods.Post, jParams)
            .Do(data => DialogManager.CreateCommonRewardPopup(title, "", data, addBySomeWhere: addBySomeWhere), ProcessRequestError);
    }

    private static JSONNode Params(params object[] keyValues)
    {
        JSONNode jParams = new JSONClass();
        for (int i = 0; i + 1 < keyValues.Length; i += 2)
        {
            object value = keyValues[i + 1];
            if (value is JSONNode)
                jParams[(string)keyValues[i]] = (JSONNode)value;
            else if (value is int)
                jParams[(string)keyValues[i]].AsInt = (int)value;
            else if (value is bool)
                jParams[(string)keyValues[i]].AsBool = (bool)value;
            else if (value != null)
                jParams[(string)keyValues[i]] = value.ToString();
        }
        return jParams;
    }

    // Shop
    public IObservable<JSONNode> GetMonthlyShopInfo_AsObservable()
    {
        return Request("/monthly-shop", HTTPMethods.Get).Do(data => MonoBehaviourSingleton<MyAccountInfo>.Instance.SetMyAccountWithKey("MonthlyShop", data), ProcessRequestError);
    }

    public IObservable<JSONNode> MonthlyShopBuy_AsObservable(string monthlyShopPackageIndex, string orderId)
    {
        return PostReward("/monthly-shop/buy", "{Shop_Buy_Result}", Params("MonthlyShopPackageIndex", monthlyShopPackageIndex, "OrderId", orderId), "MonthlyShopBuy");
    }

    public IObservable<JSONNode> MonthlyShopReserve_AsObservable(string monthlyShopPackageIndex, string orderId)
    {
        return Post("/monthly-shop/reserve", Params("MonthlyShopPackageIndex", monthlyShopPackageIndex, "OrderId", orderId));
    }

    public IObservable<JSONNode> MonthlyShopRewards_AsObservable(string monthlyShopPackageIndex)
    {
        return PostReward("/monthly-shop/rewards/receive", "{MonthlyShopReward}", Params("MonthlyShopPackageIndex", monthlyShopPackageIndex), "MonthlyShopBuy");
    }

    public IObservable<JSONNode> GetAttendanceShopInfo_AsObservable()
    {
        return Request("/attendance-shop", HTTPMethods.Get).Do(data => MonoBehaviourSingleton<MyAccountInfo>.Instance.SetMyAccountWithKey("AttendanceShop", data), ProcessRequestError);
    }

    public IObservable<JSONNode> AttendanceShopBuy_AsObservable(string attendanceShopPackageIndex, string orderId, bool fromStoveItemRecoverProcess)
    {
        return PostReward("/attendance-shop/buy", "{Shop_Buy_Result}", Params("AttendanceShopPackageIndex", attendanceShopPackageIndex, "OrderId", orderId, "FromStoveItemRecoverProcess", fromStoveItemRecoverProcess), "AttendanceShopBuy");
    }

    public IObservable<JSONNode> AttendanceShopRewards_AsObservable(string attendanceShopPackageIndex, Action onClose)
    {
        return Request("/attendance-shop/rewards/receive", HTTPMethods.Post, Params("AttendanceShopPackageIndex", attendanceShopPackageIndex))
            .Do(data => DialogManager.CreateCommonRewardPopup("{AttendanceShopReward}", "", data, addBySomeWhere: "AttendanceShopBuy", onClose: onClose), ProcessRequestError);
    }

    public IObservable<JSONNode> AttendanceShopClose_AsObservable(string attendanceShopPackageIndex, Action onClose)
    {
        return Request("/attendance-shop/close", HTTPMethods.Post, Params("AttendanceShopPackageIndex", attendanceShopPackageIndex))
            .Do(data => DialogManager.CreateCommonRewardPopup("{AttendanceShopReward}", "", data, addBySomeWhere: "AttendanceShopBuy", onClose: onClose), ProcessRequestError);
    }

    public IObservable<JSONNode> GetTimeRift_AsObservable()
    {
        return Request("/time-rift", HTTPMethods.Get).Do(data => MonoBehaviourSingleton<MyAccountInfo>.Instance.SetMyAccountWithKey("TimeRift", data), ProcessRequestError);
    }

    // Combination
    public IObservable<JSONNode> GetCombinationSystemUsage_AsObservable()
    {
        return Request("/combination/usages", HTTPMethods.Get).Do(data => MonoBehaviourSingleton<MyAccountInfo>.Instance.SetMyAccountWithKey("CombinationUsages", data), ProcessRequestError);
    }

    public IObservable<JSONNode> CombinateProperty_AsObservable(string combinationSystemIndex, JSONArray materials)
    {
        return Post("/combination/combinate", Params("CombinationSystemIndex", combinationSystemIndex, "Materials", materials));
    }

    // Quest
    public IObservable<JSONNode> UpdateQuestInfo_AsObservable(MyEnum.QuestType questType)
    {
        return Request("/quest/" + questType.ToString().ToLower(), HTTPMethods.Get)
            .Do(data => MonoBehaviourSingleton<MyAccountInfo>.Instance.SetQuestInfo(questType, data), ProcessRequestError);
    }

    public IObservable<JSONNode> ReceiveNewbie2QuestCompleteReward_AsObservable()
    {
        return Post("/quest/newbie2/complete-rewards/receive");
    }

    public IObservable<JSONNode> ReceiveNewbie2QuestAllReward_AsObservable()
    {
        return Post("/quest/newbie2/rewards/receive-all");
    }

    public IObservable<JSONNode> ChallengeQuestReceiveChapterReward_AsObservable(string questPackIndex, int chapter)
    {
        return Post("/challenge-quest/chapter-rewards/receive", Params("QuestPackIndex", questPackIndex, "Chapter", chapter));
    }

    // Background play
    public IObservable<JSONNode> Campaign_BackgroundPlayStart_AsObservable(string difficulty, int act, int step, JSONArray heroes, int playCount)
    {
        return Post("/campaign/background-play/start", Params("Difficulty", difficulty, "Act", act, "Step", step, "Heroes", heroes, "PlayCount", playCount));
    }

    public IObservable<JSONNode> Campaign_BackgroundPlayComplete_AsObservable(MyEnum.CampaignDifficulty difficulty, string gameTitle, JSONNode heroes, float secondPerPlay)
    {
        return Request("/campaign/background-play/complete", HTTPMethods.Post, Params("Difficulty", difficulty.ToString(), "Heroes", heroes), applyChangedData: false)
            .Do(data => CreateBackgroundPlayCompletePopup(gameTitle, data, heroes, secondPerPlay, string.Empty, string.Empty, MyEnum.GAME_MODE.Campaign), ProcessRequestError);
    }

    public IObservable<JSONNode> Episode_BackgroundPlayStart_AsObservable(string episodeIndex, string difficulty, int step, JSONArray heroes, int playCount)
    {
        return Post("/episode/background-play/start", Params("Index", episodeIndex, "Difficulty", difficulty, "Step", step, "Heroes", heroes, "PlayCount", playCount));
    }

    public IObservable<JSONNode> Episode_BackgroundPlayComplete_AsObservable(string gameTitle, JSONNode heroes, float secondPerPlay, string episodeIndex, string difficulty)
    {
        return Request("/episode/background-play/complete", HTTPMethods.Post, Params("Index", episodeIndex, "Difficulty", difficulty, "Heroes", heroes), applyChangedData: false)
            .Do(data => CreateBackgroundPlayCompletePopup(gameTitle, data, heroes, secondPerPlay, episodeIndex, difficulty, MyEnum.GAME_MODE.Episode), ProcessRequestError);
    }

    // 방치 플레이 완료 결과 팝업, 닫으면 보상 팝업 (BackgroundPlayStartPopup 의 소탕권 완료와 같다).
    // 변경 데이터는 팝업을 띄운 뒤에 적용한다: 끝난 방치 플레이가 상태 패널을 닫으면 그 패널의 구독도 끝나기 때문.
    private static void CreateBackgroundPlayCompletePopup(string gameTitle, JSONNode data, JSONNode heroes, float secondPerPlay, string episodeIndex, string difficulty, MyEnum.GAME_MODE gameMode)
    {
        PopupWindow.PopupCreateData createData = new PopupWindow.PopupCreateData(MyEnum.POPUPWINDOW_CLOSETYPE.CLOSE_BUTTON);
        createData._onCloseCallback = () => { MonoBehaviourSingleton<DialogManager>.Instance.CreatePopup("BackgroundPlayRewardPopup", string.Empty, new object[] { data }); };
        MonoBehaviourSingleton<DialogManager>.Instance.CreatePopup("BackgroundPlayCompletePopup", Util.FormatTranslationString("BackgroundPlayCompletePopup_Title", gameTitle), new object[] { data, false, heroes, (int)secondPerPlay, false, episodeIndex, difficulty, gameMode }, createData);
        if (data.ContainsKey("ChangedData"))
            MonoBehaviourSingleton<MyAccountInfo>.Instance.ApplyChangedData(data["ChangedData"], MyEnum.TapjoyWhence.NoTrack);
    }

    public IObservable<JSONNode> ClearCampaign_AsObservable(string difficulty, int act, int step, JSONArray heroes, JSONNode ticketId, int playCount)
    {
        return Post("/campaign/" + difficulty.ToLower() + "/clear", Params("Act", act, "Step", step, "Heroes", heroes, "TicketId", ticketId, "PlayCount", playCount));
    }

    // Episode
    public IObservable<JSONNode> EpisodeUnlock_AsObservable(string episodeIndex)
    {
        return Post("/episode/unlock", Params("Index", episodeIndex));
    }

    public IObservable<JSONNode> EpisodePointRewardsReceive_AsObservable(string episodeIndex, MyEnum.EpisodeDifficultyType difficulty, int requirePoint)
    {
        return PostReward("/episode/point-rewards/receive", "{EpisodePointReward}", Params("Index", episodeIndex, "Difficulty", ConstVar.EpisodeDifficultyTypes_AsString[(int)difficulty], "Point", requirePoint), "EpisodeRewards");
    }

    // Equipment & Hero
    public IObservable<JSONNode> ProtectHero_AsObservable(string heroId, bool @protected)
    {
        return Post("/user/hero/protect", Params("HeroId", heroId, "Protected", @protected));
    }

    public IObservable<JSONNode> ProtectEquipment_AsObservable(string equipmentId, bool @protected)
    {
        return Post("/user/equipment/protect", Params("EquipmentId", equipmentId, "Protected", @protected));
    }

    public IObservable<JSONNode> ProtectAllEquipment_AsObservable(JSONArray equipmentIds, bool @protected)
    {
        return Post("/user/equipment/protect-all", Params("EquipmentIds", equipmentIds, "Protected", @protected));
    }

    public IObservable<JSONNode> EquipmentInstantReinforce_AsObservable(string equipmentId)
    {
        return Post("/user/equipment/instant-reinforce", Params("EquipmentId", equipmentId));
    }

    public IObservable<JSONNode> EquipmentTrancendence_AsObservable(string equipmentId, string materialEquipmentId)
    {
        return Post("/user/equipment/transcend", Params("EquipmentId", equipmentId, "MaterialEquipmentId", materialEquipmentId));
    }

    public IObservable<JSONNode> EquipmentTransform_AsObservable(string equipmentId, string targetEquipmentIndex)
    {
        return Post("/user/equipment/transform", Params("EquipmentId", equipmentId, "TargetEquipmentIndex", targetEquipmentIndex));
    }

    public IObservable<JSONNode> ManageEquipmentSeal_AsObservable(string manageType, string equipmentId, int slot, string equipmentSealId)
    {
        return Post("/user/equipment/seal/" + manageType, Params("EquipmentId", equipmentId, "Slot", slot, "EquipmentSealId", equipmentSealId));
    }

    // Game
    public IObservable<JSONNode> GameBid_AsObservable(int slotIndex)
    {
        return Post("/game/bid", Params("Slot", slotIndex));
    }

    public IObservable<JSONNode> SkirmishReset_AsObservable()
    {
        return Request("/skirmish/reset", HTTPMethods.Post).Do(_ => MonoBehaviourSingleton<MyAccountInfo>.Instance.UpdateSkirmishInfo(), ProcessRequestError);
    }

    public IObservable<JSONNode> UserSearch_AsObservable(string nickname)
    {
        return Post("/user/search", Params("Nickname", nickname));
    }

    public IObservable<JSONNode> SetChatMacro_AsObservable(int slot, string message)
    {
        return Request("/user/chat-macro/set", HTTPMethods.Post, Params("Slot", slot, "Msg", message))
            .Do(_ => MonoBehaviourSingleton<MyAccountInfo>.Instance.SetChatMacro(slot, message), ProcessRequestError);
    }

    // Raid
    public IObservable<JSONNode> RaidJoin_AsObservable(string nickname)
    {
        return Post("/raid/join", Params("Nickname", nickname)).Do(data => RaidManager.Instance.RaidPartyData.SetValueAndForceNotify(data.AsObject));
    }

    public IObservable<JSONNode> RaidMemberRequest_AsObservable(string nickname)
    {
        return Post("/raid/member/request", Params("Nickname", nickname));
    }

    // Guild
    public IObservable<JSONNode> GetGuild_AsObservable()
    {
        return Request("/guild", HTTPMethods.Get).Do(data => MonoBehaviourSingleton<MyAccountInfo>.Instance.SetGuildData(data), ProcessRequestError);
    }

    // 진행 중인 길드전(GuildWarId)의 정보: 길드, 진영, 방어팀, 전투 결과
    public IObservable<JSONNode> GetGuildWar_AsObservable()
    {
        return Request("/guild-war/" + GuildWarManager.Instance.GuildWarId, HTTPMethods.Get)
            .Do(data => GuildWarManager.Instance.InitGuildWarData(data), ProcessRequestError);
    }

    public IObservable<JSONNode> GuildWarTeamsSet_AsObservable(JSONNode jTeams)
    {
        return Post("/guild-war/teams/set", jTeams);
    }

    public IObservable<JSONNode> GuildWarMatchJoin_AsObservable(List<string> nicknames)
    {
        var jNicknames = new JSONArray();
        nicknames.ForEach(nickname => jNicknames.Add(nickname));
        return Post("/guild-war/match/join", Params("Nicknames", jNicknames));
    }

    public IObservable<JSONNode> GuildWarMatchCancel_AsObservable()
    {
        return Post("/guild-war/match/cancel");
    }

    public IObservable<JSONNode> GuildWarAttackTry_AsObservable(int teamNumber, string spellScrollIndex, int spotNumber, string defenderNickname, int defenderTeamNumber, string defenderGuildId)
    {
        return Request("/guild-war/attack/try", HTTPMethods.Post, Params("TeamNumber", teamNumber, "SpellScrollIndex", spellScrollIndex, "SpotNumber", spotNumber, "DefenderNickname", defenderNickname, "DefenderTeamNumber", defenderTeamNumber, "DefenderGuildId", defenderGuildId))
            .Take(1).Do(OnStartMatchSuccess, ProcessRequestError);
    }

    // Job & World job events
    public IObservable<JSONNode> JobEvent_ReceiveReward_AsObservable(string jobEventIndex, string jobIndex)
    {
        return PostReward("/job-event/rewards/receive", "{JobEventReward}", Params("JobEventIndex", jobEventIndex, "JobIndex", jobIndex), "JobEventRewards");
    }

    public IObservable<JSONNode> JobEvent_ReceiveCompleteReward_AsObservable(string jobEventIndex)
    {
        return PostReward("/job-event/complete-rewards/receive", "{JobEventReward}", Params("JobEventIndex", jobEventIndex), "JobEventRewards");
    }

    public IObservable<JSONNode> WorldJobEvent_Get_AsObservable(string worldJobEventIndex, bool showWaiting = true)
    {
        return Request("/world-job-event/" + worldJobEventIndex, HTTPMethods.Get, null, showWaiting)
            .Do(data => MonoBehaviourSingleton<MyAccountInfo>.Instance.SetWorldJobEventData(worldJobEventIndex, data), ProcessRequestError);
    }

    public IObservable<JSONNode> WorldJobEvent_ReceiveReward_AsObservable(string worldJobEventIndex, string worldJobIndex)
    {
        return PostReward("/world-job-event/rewards/receive", "{WorldJobEventReward}", Params("WorldJobEventIndex", worldJobEventIndex, "WorldJobIndex", worldJobIndex), "JobEventRewards");
    }

    public IObservable<JSONNode> WorldJobEvent_ReceiveBonusReward_AsObservable(string worldJobEventIndex, string worldJobIndex)
    {
        return PostReward("/world-job-event/bonus-rewards/receive", "{WorldJobEventReward}", Params("WorldJobEventIndex", worldJobEventIndex, "WorldJobIndex", worldJobIndex), "JobEventRewards");
    }

    public IObservable<JSONNode> WorldJobEvent_ReceiveRankReward_AsObservable(string worldJobEventIndex)
    {
        return PostReward("/world-job-event/rank-rewards/receive", "{WorldJobEventReward}", Params("WorldJobEventIndex", worldJobEventIndex), "JobEventRewards");
    }

    // Mission events: /mission-event/{type}/rewards/receive
    private IObservable<JSONNode> MissionEventReward(string type, string what, params object[] keyValues)
    {
        return PostReward("/mission-event/" + type + "/" + what + "/receive", "{MissionEventReward}", Params(keyValues), "MissionEventRewards");
    }

    public IObservable<JSONNode> MissionEventType002_ReceiveReward_AsObservable(string missionEventIndex, string index) { return MissionEventReward("type002", "rewards", "MissionEventIndex", missionEventIndex, "Index", index); }
    public IObservable<JSONNode> MissionEventType003_ReceiveReward_AsObservable(string missionEventIndex, string index) { return MissionEventReward("type003", "rewards", "MissionEventIndex", missionEventIndex, "Index", index); }
    public IObservable<JSONNode> MissionEventType003_ReceiveCompleteReward_AsObservable(string missionEventIndex, string index) { return MissionEventReward("type003", "complete-rewards", "MissionEventIndex", missionEventIndex, "Index", index); }
    public IObservable<JSONNode> MissionEventType004_ReceiveReward_AsObservable(string missionEventIndex, string index) { return MissionEventReward("type004", "rewards", "MissionEventIndex", missionEventIndex, "Index", index); }
    public IObservable<JSONNode> MissionEventType004_ReceiveCompleteReward_AsObservable(string missionEventIndex, string index) { return MissionEventReward("type004", "complete-rewards", "MissionEventIndex", missionEventIndex, "Index", index); }
    public IObservable<JSONNode> MissionEventType005_ReceiveReward_AsObservable(string missionEventIndex, string index) { return MissionEventReward("type005", "rewards", "MissionEventIndex", missionEventIndex, "Index", index); }
    public IObservable<JSONNode> MissionEventType006_ReceiveReward_AsObservable(string missionEventIndex, string index) { return MissionEventReward("type006", "rewards", "MissionEventIndex", missionEventIndex, "Index", index); }
    public IObservable<JSONNode> MissionEventType006_ReceiveCompleteReward_AsObservable(string missionEventIndex) { return MissionEventReward("type006", "complete-rewards", "MissionEventIndex", missionEventIndex); }
    public IObservable<JSONNode> MissionEventType007_ReceiveDayReward_AsObservable(string missionEventIndex, int day) { return MissionEventReward("type007", "day-rewards", "MissionEventIndex", missionEventIndex, "Day", day); }
    public IObservable<JSONNode> MissionEventType008_ReceiveReward_AsObservable(string missionEventIndex, string index) { return MissionEventReward("type008", "rewards", "MissionEventIndex", missionEventIndex, "Index", index); }
    public IObservable<JSONNode> MissionEventBattleflag_ReceiveReward_AsObservable(string index) { return MissionEventReward("battleflag", "rewards", "Index", index); }
    public IObservable<JSONNode> MissionEventBattleflag_ReceiveCompleteReward_AsObservable() { return MissionEventReward("battleflag", "complete-rewards"); }
    public IObservable<JSONNode> MissionEventFlame_ReceiveReward_AsObservable(string index) { return MissionEventReward("flame", "rewards", "Index", index); }
    public IObservable<JSONNode> MissionEventFlame_ReceiveCompleteReward_AsObservable() { return MissionEventReward("flame", "complete-rewards"); }
    public IObservable<JSONNode> MissionEventRaidClear_ReceiveReward_AsObservable(string index) { return MissionEventReward("raid-clear", "rewards", "Index", index); }
    public IObservable<JSONNode> MissionEventThanksgiving_ReceiveReward_AsObservable(string index) { return MissionEventReward("thanksgiving", "rewards", "Index", index); }
}
