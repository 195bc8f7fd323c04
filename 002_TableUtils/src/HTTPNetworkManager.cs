/*
 * Wraps game-server endpoints as UniRx observables built on the shared Request helper. Side
 * effects are attached with Do: storing responses in the MyAccountInfo singleton, showing reward
 * popups, or passing match-start data through OnStartMatchSuccess. Errors go to
 * ProcessRequestError unless the caller supplies its own failure callback, or, for hero orders, a
 * reconnect dialog is shown instead. LongIntervalCoroutine drives periodic work every
 * PingIntervalSeconds: a latency probe, a ping, attendance timing and the world job event refresh.
 * Attendance is guarded by _waitForAttendRequest, so a call made while a request is pending gets
 * the cached AttendanceInfo. A successful attendance triggers re-fetching of the shop and other
 * daily data.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using BestHTTP;
using SimpleJSON;
using UniRx;
using UnityEngine;
using UnityEngine.Networking;

// HTTPNetworkManager는 범용 HTTP 통신을 담당하는 클래스.
public partial class HTTPNetworkManager : MonoBehaviourSingleton<HTTPNetworkManager>
{
    // UserLevel
    public IObservable<JSONNode> GetUserLevelShopInfo_AsObservable()
    {
        Developer.Log(TFC_LOG.PACKET, () => "HTTPNetworkManager::GetUserLevelShopInfo");

        return Request("/user-level-shop", HTTPMethods.Get)
            .Do(data =>
            {
                // SetValueAndForceNotify makes subscribers of UserLevelShopInfo fire even when the
                // stored value would compare equal to the new one.
                MonoBehaviourSingleton<MyAccountInfo>.Instance.UserLevelShopInfo.SetValueAndForceNotify(data);
            }, ProcessRequestError);
    }
    

    // CashPackageShop
    public IObservable<JSONNode> GetCashPackageShopInfo_AsObservable()
    {
        Developer.Log(TFC_LOG.PACKET, () => "HTTPNetworkManager::GetCashPackageShopInfo");

        return Request("/cash-package-shop", HTTPMethods.Get)
            .Do(data =>
            {
                // The response is stored under the "CashPackageShop" key; CheckAttend requests it
                // again after each daily attendance so the stored copy follows the daily reset.
                MonoBehaviourSingleton<MyAccountInfo>.Instance.SetMyAccountWithKey("CashPackageShop", data);
            }, ProcessRequestError);
    }

    public IObservable<JSONNode> GetSummonTemple_AsObservable()
    {
        Developer.Log(TFC_LOG.PACKET, () => "HTTPNetworkManager::GetSummonTemple");

        return Request("/summon-temple", HTTPMethods.Get)
         .Do(data =>
         {
             MonoBehaviourSingleton<MyAccountInfo>.Instance.SetMyAccountWithKey("SummonTemple", data, true);
         }, ProcessRequestError);
    }

    public IObservable<JSONNode> CashPackageShopUse_AsObservable(string productIndex, string groupIndex, string orderId, bool fromStoveItemRecoverProcess)
    {
        // ProductIndex and GroupIndex are always sent. OrderId is sent only when it is non-empty,
        // and the recovery flag only when it is true, so an ordinary purchase omits both keys.
        JSONNode jParams = new JSONClass();
        jParams["ProductIndex"] = productIndex;
        jParams["GroupIndex"] = groupIndex;
        if (!string.IsNullOrEmpty(orderId))
        {
            jParams["OrderId"] = orderId;
        }
        if (fromStoveItemRecoverProcess)
        {
            // The AsBool setter stores a JSON boolean rather than the string "true".
            jParams["FromStoveItemRecoverProcess"].AsBool = true;
        }

        return Request("/cash-package-shop/use", HTTPMethods.Post, jParams)
            .Do(data =>
            {
                // On success the purchase sound plays first, then the common reward popup shows
                // the response, tagged with CashPackageShopBuy as its source.
                MonoBehaviourSingleton<SoundManager>.Instance.Play2D(SoundManager.GetUIAudioPath("UI_Purchase"));
                DialogManager.CreateCommonRewardPopup("{Shop_Buy_Result}", "", data, addBySomeWhere: MyEnum.GetBySomeWhereType.CashPackageShopBuy.ToString());
            }, ProcessRequestError);
    }

    public IObservable<JSONNode> CashPackageShopReceiveReward_AsObservable(string cashPackageShopEventIndex)
    {
        JSONNode jParams = new JSONClass();
        jParams["CashPackageShopEventIndex"] = cashPackageShopEventIndex;

        return Request("/cash-package-shop/event-rewards/receive", HTTPMethods.Post, jParams)
            .Do(data =>
            {
                // Event rewards reuse the CashPackageShopBuy source tag rather than a tag of their
                // own.
                DialogManager.CreateCommonRewardPopup("{CashPackageShopEventRewardTitle}", "", data, addBySomeWhere: MyEnum.GetBySomeWhereType.CashPackageShopBuy.ToString());
            }, ProcessRequestError);
    }

    // Shop
    public IObservable<JSONNode> GetShopInfo_AsObservable()
    {
        Developer.Log(TFC_LOG.PACKET, () => "HTTPNetworkManager::GetShopInfo");

        return Request("/shop", HTTPMethods.Get)
            .Do(data =>
            {
                MonoBehaviourSingleton<MyAccountInfo>.Instance.SetMyAccountWithKey("Shop", data);
            }, ProcessRequestError);
    }
    public IObservable<JSONNode> GetEventShop_AsObservable(string eventShopIndex)
    {
        Developer.Log(TFC_LOG.PACKET, () => "HTTPNetworkManager::GetEventShopInfo");

        // eventShopIndex becomes a path segment, for example "7" gives "/event-shop/7". The result
        // is merged through UpdateEventShop instead of replacing a keyed entry.
        return Request("/event-shop/" + eventShopIndex, HTTPMethods.Get)
            .Do(data =>
            {
                MonoBehaviourSingleton<MyAccountInfo>.Instance.UpdateEventShop(data);
            }, ProcessRequestError);
    }


    // Game
    public IObservable<JSONNode> StartCampaign_AsObservable(string campaignDifficulty, string gameIndex, int gameSlot, JSONArray heroes, JSONArray masterSkillIndices, Action onSuccessCallback, Action<Exception> onFailCallback)
    {
        // gameIndex must be an integer string; int.Parse throws FormatException before any request
        // is built. gameSlot is zero-based while the server gets a one-based Step, so slot 0 sends
        // Step 1.
        var act = int.Parse(gameIndex);
        var step = gameSlot + 1;

        var jParams = new JSONClass();
        jParams["Act"].AsInt = act;
        jParams["Step"].AsInt = step;
        jParams["Heroes"] = heroes;
        jParams["MasterSkillIndices"] = masterSkillIndices;

        // The difficulty is lowercased into the path, so "Normal" gives "/campaign/normal/try".
        // Unlike the other calls here, the path is then prefixed with GetAuthHost() before it
        // reaches Request.
        var uri = string.Format("/campaign/{0}/try", campaignDifficulty.ToLower());
        uri = $"{GetAuthHost()}{uri}";

        // Take(1) ends the stream after the first response, so the Do side effects run at most
        // once per subscription.
        return Request(uri, HTTPMethods.Post, jParams).Take(1)
            .Do(data =>
            {
                // The caller's success callback runs before OnStartMatchSuccess updates room
                // state.
                onSuccessCallback?.Invoke();
                OnStartMatchSuccess(data);
            }
                , (Exception err) =>
                {
                    // A supplied onFailCallback replaces the default ProcessRequestError handling
                    // instead of adding to it.
                    if (onFailCallback == null)
                        ProcessRequestError(err);
                    else
                        onFailCallback(err);
                });
    }

    public IObservable<JSONNode> StartRandomArenaPractice_AsObservable()
    {
        return Request("/random-arena/practice/try", HTTPMethods.Post).Take(1)
            .Do(data =>
            {
                OnStartMatchSuccess(data);
            }, (err) => ProcessRequestError(err));
    }
    // 튜토리얼을 시작을 하기 위해 Server 에 게임을 생성 요청 합니다.
    public IObservable<JSONNode> StartTutorial_AsObservable(string tutorialIndex)
    {
        var jParams = new JSONClass();
        jParams["TutorialIndex"] = tutorialIndex;

        return Request("/tutorial/try", HTTPMethods.Post, jParams).Take(1)
            .Do(data =>
            {
                OnStartMatchSuccess(data);
            }
                , (err) => ProcessRequestError(err));
    }

    // Game
    public IObservable<JSONNode> StartTimeRift_AsObservable(string act, int step, JSONArray heroes, JSONArray masterSkillIndices)
    {
        var jParams = new JSONClass();
        // act must parse as an integer; a non-numeric string throws before the request is made.
        jParams["Act"].AsInt = int.Parse(act);
        jParams["Step"].AsInt = step;
        jParams["Heroes"] = heroes;
        jParams["MasterSkillIndices"] = masterSkillIndices;

        return Request("/time-rift/try", HTTPMethods.Post, jParams).Take(1)
            .Do(data =>
            {
                OnStartMatchSuccess(data);
            }
                , (err) => ProcessRequestError(err));
    }

    public IObservable<JSONNode> CastleReceiveReward_AsObservable()
    {
        return Request("/castle/grade-rewards/receive", HTTPMethods.Post).Take(1)
            .Do(data =>
                {
                    DialogManager.CreateCommonRewardPopup("{CastleGradeRewardTitle}", "", data, addBySomeWhere: MyEnum.GetBySomeWhereType.CastleRewards.ToString());
                }
                , ProcessRequestError);
    }

    // 게임 시작
    public IObservable<JSONNode> StartCastleAttack_AsObservable()
    {
        return Request("/castle/invasion/try", HTTPMethods.Post).Take(1)
            .Do(data =>
                {
                    OnStartMatchSuccess(data);
                }
                , (Exception err) => ProcessRequestError(err));
    }

    // Game
    public IObservable<JSONNode> StartMagicTower_AsObservable(int floor, JSONArray heroes, JSONArray masterSkillIndices)
    {
        var jParams = new JSONClass();
        jParams["Floor"] = floor;
        jParams["Heroes"] = heroes;
        jParams["MasterSkillIndices"] = masterSkillIndices;

        return Request("/magic-tower/try", HTTPMethods.Post, jParams).Take(1)
            .Do(data =>
            {
                OnStartMatchSuccess(data);
            }
                , (err) => ProcessRequestError(err));
    }


    // Game
    public IObservable<JSONNode> StartJungle_AsObservable(int jungleTeamNumber, string jungleMapIndex, JSONArray heroes)
    {
        var jParams = new JSONClass();
        jParams["TeamNumber"] = jungleTeamNumber;
        jParams["JungleMapIndex"] = jungleMapIndex;
        jParams["Heroes"] = heroes;

        // The success action is empty, so the response goes only to the subscriber and does not
        // pass through OnStartMatchSuccess.
        return Request("/jungle/team/start", HTTPMethods.Post, jParams).Take(1)
            .Do(data =>
                {
                }
                , (err) => ProcessRequestError(err));
    }

    public IObservable<JSONNode> StartRampart_AsObservable(string spot, int difficulty, JSONArray heroes, JSONArray masterSkillIndices, string enemyIndex, string bonusEnemyIndex)
    {
        var jParams = new JSONClass();
        // spot is parsed to an integer here and throws FormatException when it is not numeric.
        jParams["Spot"] = int.Parse(spot);
        jParams["Difficulty"] = difficulty;
        jParams["Heroes"] = heroes;
        jParams["MasterSkillIndices"] = masterSkillIndices;

        return Request("/rampart/spot/try", HTTPMethods.Post, jParams).Take(1)
            .Do(data =>
            {
                OnStartMatchSuccess(data);
            }
                , (err) => ProcessRequestError(err));
    }



    public IObservable<JSONNode> StartEpisode_AsObservable(string gameIndex,
        MyEnum.EpisodeDifficultyType episodeDifficultyType, int step, JSONArray heroes, Action onSuccessCallback, Action<Exception> onFailCallback)
    {
        var jParams = new JSONClass();
        jParams["Index"] = gameIndex;
        // The enum's integer value indexes EpisodeDifficultyTypes_AsString, so that array's order
        // must match the enum; a value past its end throws IndexOutOfRangeException.
        jParams["Difficulty"] = ConstVar.EpisodeDifficultyTypes_AsString[(int) episodeDifficultyType];
        jParams["Step"].AsInt= step;
        jParams["Heroes"] = heroes;
        
        return Request("/episode/try", HTTPMethods.Post, jParams).Take(1)
            .Do(data =>
            {
                onSuccessCallback?.Invoke();
                OnStartMatchSuccess(data);
            }
                , (Exception err) =>
                {
                    if (onFailCallback == null)
                        ProcessRequestError(err);
                    else
                        onFailCallback(err);
                });
    }

    /// <summary>
    /// MyRoomInfo is updated before StartMatchSuccessHandler is invoked, so a handler already sees
    /// the new room state. The null check lets the handler stay unset.
    /// </summary>
    private void OnStartMatchSuccess(JSONNode jData)
    {
        MonoBehaviourSingleton<MyRoomInfo>.Instance.OnStartMatchSuccess(jData);

        if (StartMatchSuccessHandler != null)
        {
            StartMatchSuccessHandler(jData);
        }
    }

    /// <summary>
    /// The match-cancel calls use the callback-based Send with an absolute Uri built from
    /// GetAuthHost(), not the observable Request path.
    /// </summary>
    public void CancelP2pArena(OnRequestFinishedDelegate callbackAction)
    {
        Developer.Log(TFC_LOG.PACKET, () => "HTTPNetworkManager::CancelP2pArena");

        JSONNode jParams = new JSONClass();
        // An empty JSON object is sent as the body here, while the friend cancel passes null.
        Send(new Uri(GetAuthHost() + "/arena/match/pop"), HTTPMethods.Post, jParams, callbackAction);
    }

    public void CancelP2pFriend(OnRequestFinishedDelegate callbackAction)
    {
        Developer.Log(TFC_LOG.PACKET, () => "HTTPNetworkManager::CancelP2pFriend");

        Send(new Uri(GetAuthHost() + "/friend/match/pop"), HTTPMethods.Post, null, callbackAction);
    }

    /// <summary>
    /// Returns false without sending anything when not logged in. Otherwise it starts the request
    /// and returns true at once, whatever the outcome.
    /// </summary>
    public bool Ping()
    {
        if (!MonoBehaviourSingleton<MyAccountInfo>.Instance.LoggedIn)
            return false;

        Developer.Log(TFC_LOG.PACKET, () => "HTTPNetworkManager::Ping");

        // AndroidVersion이나 IOSVersion을 넘기면 서버는 이 버전으로 
        // 클라이언트의 서버 접속 기능을 차단하거나 클라이언트에게 업데이트를 권장할 수 있다.
        JSONNode jParams = new JSONClass();
        // The local time is converted to UTC and formatted to the second with a literal trailing
        // Z.
        jParams["Time"] = DateTime.Now.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ssZ");
        // A version is attached only when the flag is set and the world is Korean. iPhone and the
        // macOS editor send IOSVersion; Android, the Windows editor and every other platform send
        // AndroidVersion.
        if (GlobalVariable.IsClientVersionFromServerOrCdn
            && WorldType == MyEnum.WorldType.Korean)
        {
            if (Application.platform == RuntimePlatform.IPhonePlayer ||
                Application.platform == RuntimePlatform.OSXEditor)
            {
                jParams["IOSVersion"] = GlobalVariable.ClientVersion.Value;
            }
            else if (Application.platform == RuntimePlatform.Android ||
                     Application.platform == RuntimePlatform.WindowsEditor)
            {
                jParams["AndroidVersion"] = GlobalVariable.ClientVersion.Value;
            }
            else
            {
                // 통신에 실패하지 않도록 PC버전일때는 Android와 동일하게 처리
                jParams["AndroidVersion"] = GlobalVariable.ClientVersion.Value;
            }
        }

        // The response value is discarded; only errors are handled.
        Request("/user/ping", HTTPMethods.Post, jParams, false).Subscribe(_ => { }, ProcessRequestError);
        return true;
    }

    /// <summary>
    /// Decides when the next attendance check should run. If the last attendance is before today's
    /// reset, it checks now. Otherwise, when the next reset falls inside the coming ping interval,
    /// it sets a timer for 2 seconds after the reset. For example, with a 60-second interval and a
    /// reset 30 seconds away, 30 &lt; 58, so CheckAttend runs in 32 seconds.
    /// </summary>
    private void ResetTimer_ForCheckAttend()
    {
        // 앱기동 이후 처리한 경우 응답이 없으므로 무시한다.
        if (MonoBehaviourSingleton<MyAccountInfo>.Instance.AttendanceInfo.Value.ContainsKey("AttendedAt") == false)
        {
            return;
        }

        float secOffset = 2;
        CMDateTime AttendedAt = CMDateTime.GetAttendedAt();
        CMDateTime DailyReset = CMDateTime.TodayDailyResetTime;

        // 오늘날짜. 오프라인 처리시(운영 전날에 APK 받아놓고 당일 09시 넘어가는 시점에 처음 접속시) 이후에 온라인 처리
        // 시간 : 접속
        if (AttendedAt < DailyReset)
        {
            UnityEngine.Debug.Log(string.Format("[TFC:{0}] {1}", DateTime.Now, "============ResetTimer_ForCheckAttend /user/attend Today"));
            CheckAttend();
        }
        else
        {
            // 다음날. 오프라인 처리시(운영 전날에 APK 받고 앱 실행해놓고 있고, 이후 온라인 처리)
            // 시간 : Client Ping 또는 API 후처리에서 다음날 체크
            TimeSpan gapToNextDay = CMDateTime.NextDailyResetTime.GetLeftTimeSpan(true);  //매일 9시

            // A gap of interval minus 2 seconds or more needs no timer. For example, with a
            // 60-second interval and a 59-second gap, the next tick comes 1 second after the reset
            // and takes the attend-now branch instead.
            if (gapToNextDay.TotalSeconds < PingIntervalSeconds - secOffset)
            {
                UnityEngine.Debug.Log(string.Format("[TFC:{0}] {1}", DateTime.Now, "============ResetTimer_ForCheckAttend /user/attend NextDay"));
                // Clearing first disposes any pending timer, so repeated ticks inside the window
                // replace the timer rather than stack up extra attendance calls.
                _disposableTimerCheckAttend.Clear();
                // MainThreadIgnoreTimeScale fires on the main thread and is not slowed or paused
                // by Time.timeScale.
                Observable.Timer((gapToNextDay.Add(TimeSpan.FromSeconds(secOffset))), Scheduler.MainThreadIgnoreTimeScale)
                    .Subscribe(_ => CheckAttend())
                    .AddTo(_disposableTimerCheckAttend);
            }
        }
    }

    /// <summary>
    /// Attends only when AttendanceInfo already holds AttendedAt and that time is before today's
    /// reset. On success it subscribes to eight refresh requests one after another without waiting
    /// for each, and ignores their results.
    /// </summary>
    public void CheckAttend()
    {
        // 앱기동 이후 처리한 경우 응답이 없으므로 무시한다.
        if (MonoBehaviourSingleton<MyAccountInfo>.Instance.AttendanceInfo.Value.ContainsKey("AttendedAt") == false)
        {
            return;
        }

        CMDateTime AttendedAt = CMDateTime.GetAttendedAt();
        if (AttendedAt < CMDateTime.TodayDailyResetTime)
        {
            // If an attend request is already pending, Attend_AsObservable emits the cached
            // AttendanceInfo at once, so these refreshes still run.
            Attend_AsObservable().Subscribe(_ =>
            {
                // 출석체크 이후 리프레시해야 하는 데이터
                // 1. 캐시 상점 정보 갱신
                GetCashPackageShopInfo_AsObservable().Subscribe();
                // 2. 일반 상점 정보 갱신
                GetShopInfo_AsObservable().Subscribe();
                // 3. 월간 상점 정보 갱신
                GetMonthlyShopInfo_AsObservable().Subscribe();
                // 4. 소환의 신전 정보 갱신
                GetSummonTemple_AsObservable().Subscribe();
                // 5. 시간의 균열 정보 갱신
                GetTimeRift_AsObservable().Subscribe();
                // 6. 출석 상점 정보 갱신
                GetAttendanceShopInfo_AsObservable().Subscribe();
                // 7. 조합 시스템 사용량 정보 갱신
                GetCombinationSystemUsage_AsObservable().Subscribe();
                // 8. 친구 목록 갱신 (친구 요청 하루 횟수 갱신)
                MonoBehaviourSingleton<MyFriendsInfo>.Instance.Friend_AsObservable().Subscribe();
            });
        }
    }

    public void RefreshWorldJobEvent()
    {
        // Throttles the refresh to once per 600 seconds. The timestamp is updated before any
        // request is sent, so failed requests are not retried until the window passes again.
        if ((DateTime.Now - _lastWorldJobEventRefreshedTime).TotalSeconds >= 600d)
        {
            _lastWorldJobEventRefreshedTime = DateTime.Now;
            List<JSONNode> worldJobEventList = MonoBehaviourSingleton<MyAccountInfo>.Instance.GetTimeEventsByWhat(MyEnum.TimeEventWhat.WorldJobEvent);
            foreach (JSONNode item in worldJobEventList)
            {
                MyEnum.TimeEventStateType timeEventStateType = Util.GetTimeEventState(item).TimeEventStateType;
                // Only events whose state is TimeLimitedActive are refreshed; each one's index is
                // read from its CustomParams.
                if (timeEventStateType != MyEnum.TimeEventStateType.TimeLimitedActive)
                {
                    continue;
                }

                string worldJobEventIndex = item["CustomParams" ]["WorldJobEventIndex" ].Value;
                MonoBehaviourSingleton<HTTPNetworkManager>.Instance.WorldJobEvent_Get_AsObservable(worldJobEventIndex, false).Subscribe();
            }
        }
    }

    public void CheckFriend()
    {
    }


    /// <summary>
    /// Loops for as long as the coroutine is running. WaitForSecondsRealtime keeps the period
    /// independent of Time.timeScale.
    /// </summary>
    public IEnumerator LongIntervalCoroutine()
    {
        while (true)
        {
            // 중복 요청 방지를 위해 TakeUntilDisable을 추가했습니다.
            // 씬 전환시 중복 호출 되지 않게 수정
            Latency_AsObservable().TakeUntilDisable(this).Subscribe().AddTo(this);
           
            Ping();
            ResetTimer_ForCheckAttend();
            CheckFriend();
            RefreshWorldJobEvent();

            yield return new WaitForSecondsRealtime(PingIntervalSeconds);
        }
    }

    /// <summary>
    /// Unity calls this on both focus gain and focus loss. hasFocus is not checked, so on mobile
    /// either one sends a ping, which Ping itself skips when the player is not logged in.
    /// </summary>
    void OnApplicationFocus(bool hasFocus)
    {
        if (Application.isMobilePlatform)
            Ping();
    }

    /// <summary>
    /// _waitForAttendRequest is cleared on cancel, error, completion and termination. Without that,
    /// a failed or cancelled request would leave the flag set and block every later attendance. A
    /// second caller during a pending request gets the cached AttendanceInfo, not the server
    /// response.
    /// </summary>
    public IObservable<JSONNode> Attend_AsObservable()
    {
        // 실행중인 요청이 없을 때만 요청하도록 수정. 출석 중복실행되는 문제.
        // 이미 요청이 있으면 현재 캐싱된 데이터 Rx로 바로 리턴.
        if (_waitForAttendRequest == false)
        {
            _waitForAttendRequest = true;
            return Request("/user/attend", HTTPMethods.Post).Take(1)
                .DoOnCancel(() => { _waitForAttendRequest = false; })
                .DoOnTerminate(() => { _waitForAttendRequest = false; })
                .DoOnCompleted(() => { _waitForAttendRequest = false; })
                .DoOnError( e => { _waitForAttendRequest = false; })
                .Do(data =>
                {
                    // Response.Data의 Attended 정보를 기준으로 값 갱신.
                    // 로비에서 로그인시 첫로그인체크 이후 인벤토리정보를 받는데 JustAttended는 로그인 액션이 클라에서만 처리되어 초기화되지 않는 문제.
                    // 서버에서도 출석체크 완료이전에는 Attended false에 대한 응답을하여 false처리되어서도 안된다.
                    if (!MonoBehaviourSingleton<MyAccountInfo>.Instance.JustAttended)
                    {
                        // This only moves JustAttended from false to true; a later response with
                        // Attended false cannot reset it.
                        MonoBehaviourSingleton<MyAccountInfo>.Instance.JustAttended = data["Attended"].AsBool;
                    }

                    // Response.Data의 AttendedAt 정보를 기준으로 값 갱신.
                    if (data["Attended"].AsBool == false)
                    {
                        // When the server reports Attended false, its "Time" value is used to
                        // synchronise the client's server time.
                        CMDateTime.SetServerTime(data["Time"].Value);
                    }

                    _waitForAttendRequest = false;
                }, ProcessRequestError);
        }
        else
        {
            // 이미 요청이 있으면 현재 캐싱된 데이터로 바로 리턴.
            return Observable.Create<JSONNode>(observer =>
            {
                observer.OnNext(MonoBehaviourSingleton<MyAccountInfo>.Instance.AttendanceInfo.Value);
                observer.OnCompleted();
                return Disposable.Create(() => { });
            });
        }
    }

    public IObservable<JSONNode> GetStage_AsObservable()
    {
        return Request("/game/stage", HTTPMethods.Get)
            .Do(data =>
            {
                // Records the server's current PVE game index in MyRoomInfo.
                MonoBehaviourSingleton<MyRoomInfo>.Instance.SetCurrentPveGameIndex(data["PveGameIndex"].Value);
            }, ProcessRequestError);
    }

    public IObservable<JSONNode> GameReady_AsObservable()
    {
        return Request("/game/ready", HTTPMethods.Post)
            .Do(data =>
            {
            }, ProcessRequestError);
    }

    public IObservable<JSONNode> HeroOrder_AsObservable(JSONNode jParams)
    {
        // The waiting timer delay is raised to 500 when this observable is built, not when it is
        // subscribed. Finally restores the captured value on completion, error or disposal.
        float backup = LoadingScreenHolder.DelayBeforeShowWaitingTimer;
        LoadingScreenHolder.DelayBeforeShowWaitingTimer = 500.0f;
        return Request("/game/order", HTTPMethods.Post, jParams)
            .Do(data =>
            {
            },
            (e) =>
            {
                // Order errors skip ProcessRequestError. They show a GameDisconnected dialog whose
                // action rejoins the room; the null third argument sets no further action.
                MonoBehaviourSingleton<DialogManager>.Instance.CreateMessageWithAction(
                "GameDisconnected",
                () => MonoBehaviourSingleton<MyRoomInfo>.Instance.RejoinRoom(),
                null);
            })
            .Finally(() =>
            {
                LoadingScreenHolder.DelayBeforeShowWaitingTimer = backup;
            });
    }

    public IObservable<JSONNode> CheckRefill_AsObservable(MyEnum.CurrencyType currencyType)
    {
        JSONNode jParams = new JSONClass();
        // The currency is sent by its enum member name, for example CurrencyType.X becomes "X".
        jParams["Currency"] = currencyType.ToString();

        return Request("/user/refill", HTTPMethods.Post, jParams)
            .Do(data =>
            {
            }, ProcessRequestError);
    }

    public IObservable<JSONNode> ChallengeQuestInstantComplete_AsObservable(string id)
    {
        JSONNode jParams = new JSONClass();
        jParams["QuestId"] = id;

        return Request("/challenge-quest/complete", HTTPMethods.Post, jParams)
            .Do(data =>
            {
            }, ProcessRequestError);
    }

    public IObservable<JSONNode> ChallengeQuestReceiveReward_AsObservable(string id)
    {
        JSONNode jParams = new JSONClass();
        jParams["QuestId"] = id;
        return Request("/challenge-quest/rewards/receive", HTTPMethods.Post, jParams)
            .Do(data =>
            {
                // A successful claim shows the reward popup with the response, tagged as
                // ChallengeQuestRewards.
                DialogManager.CreateCommonRewardPopup("{ChallengeQuestRewardPopup_Title}", "", data, addBySomeWhere: MyEnum.GetBySomeWhereType.ChallengeQuestRewards.ToString());
            }
                , ProcessRequestError);
    }
}
