/*
 * Keeps one shared client-side picture of a guild war. It turns server payloads into indexes, a
 * current phase and guild chat notices. Application payloads fill the applicant lists. Lifecycle
 * payloads expand a schedule into phase windows and pick the one nearest to server time. War
 * payloads are merged as deltas into one stored document, which is then re-indexed by side, spot,
 * nickname and team, followed by a pass over which owned spots connect to each side's starting
 * spot. Each path ends by force-notifying its ReactiveProperty so subscribers see values changed
 * in place, and entering Prepare wipes both war and application state.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;
using UniRx;
using UnityEngine.UI;

/// <summary>
/// 길드전 매니저
/// </summary>
public class GuildWarManager
{
    private static GuildWarManager _instance;

    /// <summary>
    /// Current phase window picked by SetGuildWarLifecycleData; it starts at DefaultGuildWarState
    /// and falls back to it whenever the schedule is cleared or no window matches.
    /// </summary>
    public ReactiveProperty<GuildWarState> GuildWarState;
    /// <summary>
    /// Merged war document; RefreshGuildWarData edits its Value in place, so subscribers only hear
    /// of changes through the forced notify at the end of SetGuildWarData.
    /// </summary>
    public ReactiveProperty<JSONNode> GuildWarData;
    public ReactiveProperty<GuildWarResult> GuildWarResultData;
    /// <summary>
    /// Holds the last application payload as received; ClearGuildWarApplication empties the current
    /// node in place, while SetGuildWarApplicationData replaces it with the incoming node at its
    /// end.
    /// </summary>
    public ReactiveProperty<JSONNode> GuildWarApplicationData;
    /// <summary>
    /// Set when the war document or a result reports the end; while true it suppresses Break and
    /// SecondHalf notices, spot capture notices and the recomputation of active spots.
    /// </summary>
    public ReactiveProperty<bool> GuildWarEnd = new ReactiveProperty<bool>(false);

    public bool IsApplicationCompleted;             // 신청완료 여부
    /// <summary>
    /// Applicant entries merged by Nickname; null until a payload with Members arrives and again
    /// after any clear, which makes the next Members list replace rather than merge.
    /// </summary>
    public JSONArray ApplicationMembers;
    public JSONArray ApplicationTeams;
    /// <summary>
    /// Rebuilt from ApplicationMembers on each application update; nicknames must be unique because
    /// Dictionary.Add throws on a repeated key.
    /// </summary>
    public Dictionary<string, JSONNode> ApplicationMembers_ByNickname = new Dictionary<string, JSONNode>();

    public bool IsTeamSelectCompleted;              // 팀선택완료 여부

    /// <summary>
    /// True when the current account is either among applicants or in the war roster; recomputed by
    /// UpdateAmIGuildWarMember after either index is rebuilt.
    /// </summary>
    public bool AmIGuildWarMember;

    /// <summary>
    /// Last server-reported phase; transitions are detected by comparing it with the incoming
    /// phase, and GetCurrentGuildWarState only considers windows of this phase.
    /// </summary>
    private MyEnum.GuildWarStateType _guildWarStateType;
    /// <summary>
    /// Windows per schedule entry; SetLifecycleTimes sets it to 6 once any entry exists and leaves
    /// it at 0 for an empty schedule, which makes the range lookups scan nothing.
    /// </summary>
    private int _guildWarLifecycleCount;
    /// <summary>
    /// Number of schedule entries, used by GetPrevRewardStartAt to wrap from the first entry to the
    /// last.
    /// </summary>
    private int _guildWarTimesCount;
    /// <summary>
    /// Zero-based schedule entry holding the chosen window; lookups scan slots from count times
    /// order up to count times (order plus one), e.g. order 1 scans slots 6 to 11.
    /// </summary>
    private int _guildWarTimesOrder;

    public string GuildWarId = string.Empty;
    public JSONNode GuildWarLifecycleData = new JSONClass();

    /// <summary>
    /// Flattened windows, six per schedule entry, always in Prepare, Match, FirstHalf, Break,
    /// SecondHalf, Reward order.
    /// </summary>
    public List<GuildWarState> GuildWarStates = new List<GuildWarState>();

    // 진영 데이터
    public List<JSONNode> SpotDatas = new List<JSONNode>();
    /// <summary>
    /// Keyed by array position plus one, not by each spot's SpotNumber field, so the stored Spots
    /// array has to follow spot numbering for lookups here to hit the right spot.
    /// </summary>
    public Dictionary<string, JSONNode> SpotDatas_BySpotNUmber = new Dictionary<string, JSONNode>();
    /// <summary>
    /// Spots grouped by owning side; spots whose owner is empty or not one of the war guilds fall
    /// under C through GetGuildWarTeamType.
    /// </summary>
    public Dictionary<MyEnum.GuildWarTeamType, List<JSONNode>> SpotDatas_ByGuildWarTeamType = new Dictionary<MyEnum.GuildWarTeamType, List<JSONNode>>();

    // 수비대
    public Dictionary<string, List<JSONNode>> DefenceTeams_BySpotNUmber = new Dictionary<string, List<JSONNode>>();            // 진영번호

    // 우리 길드의 채택된 공격대
    public Dictionary<string, List<JSONNode>> MyGuildAttackTeams_ByNickname = new Dictionary<string, List<JSONNode>>();   // 유저닉네임

    // 길드 데이터
    public Dictionary<MyEnum.GuildWarTeamType, JSONNode> GuildDatas_ByGuildWarTeamType = new Dictionary<MyEnum.GuildWarTeamType, JSONNode>();
    /// <summary>
    /// Maps each war guild's id to side A or B; filled only from the Guilds section in
    /// SetGuildWarData.
    /// </summary>
    public Dictionary<string, MyEnum.GuildWarTeamType> GuildWarTeamTypes_ByGuildId = new Dictionary<string, MyEnum.GuildWarTeamType>();
    /// <summary>
    /// Maps each roster nickname to the side of that member's guild; membership here also feeds
    /// AmIGuildWarMember and the leave alert.
    /// </summary>
    public Dictionary<string, MyEnum.GuildWarTeamType> GuildWarTeamTypes_ByNickname = new Dictionary<string, MyEnum.GuildWarTeamType>();

    // 우리팀 길드원 데이터
    public List<JSONNode> MyGuildMemberDatas = new List<JSONNode>();

    private readonly List<JSONNode> _emptyList = new List<JSONNode>();

    // 진영번호 입력하면 그것이 활성화 되어있는지(색칠되어있는지) 알려준다
    private readonly Dictionary<MyEnum.GuildWarTeamType, HashSet<string>> _activeSpots = new Dictionary<MyEnum.GuildWarTeamType, HashSet<string>>()
    {
        { MyEnum.GuildWarTeamType.A, new HashSet<string>() },
        { MyEnum.GuildWarTeamType.B, new HashSet<string>() },
        { MyEnum.GuildWarTeamType.C, new HashSet<string>() { "21", "22", "23", "24", "25", "26", "27", "28" } },
    };

    /// <summary>
    /// Visited set for the recursive walk in SetActiveSpot; it is reset before each side so both
    /// sides can walk the same spot numbers. The A and B sets in _activeSpots are rebuilt on each
    /// pass, while C keeps its preset spot numbers, which nothing clears.
    /// </summary>
    private HashSet<string> _processedSpots = new HashSet<string>();

    private CompositeDisposable _disposableForGuildInfo = new CompositeDisposable();

    /// <summary>
    /// One shared instance returned by every lookup that finds no window, and the initial value of
    /// GuildWarState.
    /// </summary>
    public static GuildWarState DefaultGuildWarState = new GuildWarState();

    /// <summary>
    /// Seeds a list for every side and one empty defence list per spot number in the spot info
    /// table. SetGuildWarData can then index these maps without checks, and the clear methods only
    /// empty the lists, keeping the keys.
    /// </summary>
    public GuildWarManager()
    {
        GuildWarData = new ReactiveProperty<JSONNode>(new JSONClass());
        GuildWarState = new ReactiveProperty<GuildWarState>(DefaultGuildWarState);
        GuildWarResultData = new ReactiveProperty<GuildWarResult>(new GuildWarResult());
        GuildWarApplicationData = new ReactiveProperty<JSONNode>(new JSONClass());

        for (int i = 0; i < ConstVar.GuildWarTeamTypes.Length; ++i)
        {
            SpotDatas_ByGuildWarTeamType.Add(ConstVar.GuildWarTeamTypes[i], new List<JSONNode>());
        }

        var jGuildWarSpotInfoTable = TableUtils.Tables.GuildWarSpotInfo.GetTable();
        foreach (string sSpotNum in jGuildWarSpotInfoTable.Keys)
        {
            DefenceTeams_BySpotNUmber.Add(sSpotNum, new List<JSONNode>());
        }
    }

    /// <summary>
    /// Created on first access; GetGuildWarTeamType reads its maps through this property rather
    /// than through the receiving object.
    /// </summary>
    public static GuildWarManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new GuildWarManager();
            }

            return _instance;
        }
    }

    /// <summary>
    /// Set by InitGuildWarData and cleared by ResetGuildWarData; while false, RefreshGuildWarData
    /// still merges payloads but skips re-indexing and notification.
    /// </summary>
    public bool GuildWarDataInitialized { get; private set; }

    /// <summary>
    /// Side of the current account's guild, resolved in SetGuildWarData; it is C when that guild is
    /// not among the war guilds.
    /// </summary>
    public MyEnum.GuildWarTeamType MyGuildWarTeamType { get; private set; }

    /// <summary>
    /// Opposite of MyGuildWarTeamType: B when mine is A, otherwise A, which includes the case where
    /// mine is C.
    /// </summary>
    public MyEnum.GuildWarTeamType OtherGuildWarTeamType { get; private set; }

    ~GuildWarManager()
    {
        _disposableForGuildInfo.Clear();
    }

    private void ClearData()
    {
    }

    #region Application data

    /// <summary>
    /// Resets both completion flags and empties the current application node in place without
    /// notifying. It also drops the applicant data so the next Members payload replaces the list
    /// instead of merging into it.
    /// </summary>
    public void ClearGuildWarApplication()
    {
        IsApplicationCompleted = false;
        IsTeamSelectCompleted = false;

        GuildWarApplicationData.Value.AsObject.Clear();

        ApplicationMembers_ByNickname.Clear();
        ApplicationMembers = null;
        ApplicationTeams = null;
    }

    /// <summary>
    /// 길드전 신청 data setter
    /// </summary>
    public void SetGuildWarApplicationData(JSONNode jGuildWarApplicationData, bool isResetData = false)
    {
        // An empty payload clears everything and returns early, so GuildWarApplicationData
        // subscribers are not notified on this path.
        if (jGuildWarApplicationData.Count <= 0)
        {
            ClearGuildWarApplication();
            return;
        }

        // Wiping first also nulls ApplicationMembers, so together with the null check below the
        // incoming Members list replaces the stored one wholesale.
        if (isResetData)
        {
            ClearGuildWarApplication();
        }

        if (jGuildWarApplicationData.ContainsKey("Applied"))
        {
            IsApplicationCompleted = jGuildWarApplicationData["Applied"].AsBool;
        }
        else
        {
            IsApplicationCompleted = false;
        }

        // A missing or false Applied drops the stored applicants, so any Members in this payload
        // become the whole list.
        if (!IsApplicationCompleted)
        {
            ClearGuildWarApplication();
        }

        if (jGuildWarApplicationData.ContainsKey("Members"))
        {
            if (isResetData || ApplicationMembers == null)
            {
                ApplicationMembers = jGuildWarApplicationData["Members"].AsArray;
            }
            else
            {
                // jArrayTemp is the same array as ApplicationMembers, so additions here and
                // removals below both act on the stored list.
                var jArrayTemp = ApplicationMembers;
                var jNewMemberApplications = jGuildWarApplicationData["Members"].AsArray;
                for (int i = 0; i < jNewMemberApplications.Count; ++i)
                {
                    var item = jNewMemberApplications[i];
                    string sNickname = item["Nickname"].Value;
                    var jMemberApplication = ApplicationMembers.Find(item1 => item1["Nickname"].Value == sNickname);

                    bool bContains = (jMemberApplication != null);
                    if (bContains)
                    {
                        // An entry with Count equal to 0 marks a withdrawn application, and any
                        // other entry for a known nickname is merged with Update. Example: stored
                        // [A, B] and incoming [B with Count 0, C] leave [A, C].
                        bool bDeletedApplication = item.ContainsKey("Count") && item["Count"].AsInt == 0;
                        if (bDeletedApplication)
                        {
                            ApplicationMembers.Remove(jMemberApplication);
                        }
                        else
                        {
                            jMemberApplication.Update(item);
                        }
                    }

                    if (!bContains)
                    {
                        jArrayTemp.Add(item);
                    }
                }
            }
        }

        // The nickname index is rebuilt from scratch rather than patched, so withdrawn applicants
        // disappear from it.
        ApplicationMembers_ByNickname.Clear();

        if (ApplicationMembers != null)
        {
            for (int i = 0; i < ApplicationMembers.Count; ++i)
            {
                var jMemberApplication = ApplicationMembers[i];

                ApplicationMembers_ByNickname.Add(jMemberApplication["Nickname"].Value, jMemberApplication);
            }
        }

        // Team selection status comes from the current account's own entry, where a TeamCount
        // above 0 counts as selected.
        if (ApplicationMembers_ByNickname.ContainsKey(MonoBehaviourSingleton<MyAccountInfo>.Instance.Nickname.Value))
        {
            var jMemberApplication = ApplicationMembers_ByNickname[MonoBehaviourSingleton<MyAccountInfo>.Instance.Nickname.Value];

            ApplicationTeams = jMemberApplication["Teams"].AsArray;
            IsTeamSelectCompleted = jMemberApplication["TeamCount"].AsInt > 0;
        }
        else
        {
            ApplicationTeams = null;
            IsTeamSelectCompleted = false;
        }

        // Must run after the nickname index is rebuilt, since membership is read from it.
        UpdateAmIGuildWarMember();

        // 맨 처음 신청했을 때 상대를 조회하는 chat 메시지 표시
        if (!IsTeamSelectCompleted && // 팀신청을 안했는데, 
            !GuildWarApplicationData.Value["Applied"].AsBool && // 원래 길드전 신청 정보 내용은 신청안한 상태에 
            jGuildWarApplicationData.ContainsKey("Applied") && jGuildWarApplicationData["Applied"].AsBool // 갱신될 신청 정보 내용이 신청된 상태로 갱신이 들어왔을 경우
            )
        {
            AddChatMsg("Prepare");
        }

        // Forced so subscribers fire even when the same node instance is passed in again.
        GuildWarApplicationData.SetValueAndForceNotify(jGuildWarApplicationData);
    }

    private void UpdateAmIGuildWarMember()
    {
        AmIGuildWarMember = ApplicationMembers_ByNickname.ContainsKey(MonoBehaviourSingleton<MyAccountInfo>.Instance.Nickname.Value)
        || GuildWarTeamTypes_ByNickname.ContainsKey(MonoBehaviourSingleton<MyAccountInfo>.Instance.Nickname.Value);
    }
    #endregion

    #region GuildWarState
    /// <summary>
    /// Empties the schedule and counters and publishes the default window; _guildWarStateType is
    /// left as is, so the next payload is compared against the last phase seen.
    /// </summary>
    private void ClearGuildWarLifecycle()
    {
        GuildWarLifecycleData.AsObject.Clear();
        GuildWarStates.Clear();
        _guildWarLifecycleCount = 0;
        _guildWarTimesCount = 0;
        _guildWarTimesOrder = 0;

        GuildWarState.SetValueAndForceNotify(DefaultGuildWarState);
    }

    public void SetGuildWarLifecycleData(JSONNode jGuildWarLifecycleData)
    {
        // No payload, or an account without a guild, clears the schedule instead of parsing it.
        if (jGuildWarLifecycleData.Count <= 0 || !MonoBehaviourSingleton<MyAccountInfo>.Instance.IsJoinedGuild())
        {
            ClearGuildWarLifecycle();
            return;
        }

        // 상태변화가 있을 때마다 채팅메시지
        var guildWarStateType = ConstVar.GuildWarStateTypes_ByString[jGuildWarLifecycleData["State"].Value];

        // 이전 단계가 Prepare가 아니었다가 지금 단계가 Prepare라면
        // 이전 길드전 정보를 초기화
        if (_guildWarStateType != MyEnum.GuildWarStateType.Prepare &&
            guildWarStateType == MyEnum.GuildWarStateType.Prepare)
        {
            // Entering Prepare from any other phase starts a fresh war: merged war data, indexes
            // and application data are wiped, and the guild request is subscribed with no
            // handlers, so its result is not used here.
            ResetGuildWarData();
            ClearGuildWarApplication();
            MonoBehaviourSingleton<HTTPNetworkManager>.Instance.GetGuild_AsObservable()
                .Subscribe();
        }
        else if (_guildWarStateType == MyEnum.GuildWarStateType.Match && guildWarStateType == MyEnum.GuildWarStateType.FirstHalf)
        {
            AddChatMsg("FirstHalfStart");
        }
        else if (_guildWarStateType == MyEnum.GuildWarStateType.FirstHalf && guildWarStateType == MyEnum.GuildWarStateType.Break)
        {
            // Once the war has ended, the Break and SecondHalf notices are suppressed.
            if (!GuildWarEnd.Value)
            {
                AddChatMsg("BreakStart");
            }
        }
        else if (_guildWarStateType == MyEnum.GuildWarStateType.Break && guildWarStateType == MyEnum.GuildWarStateType.SecondHalf)
        {
            if (!GuildWarEnd.Value)
            {
                AddChatMsg("SecondHalfStart");
            }
        }
        else if (_guildWarStateType != MyEnum.GuildWarStateType.None && guildWarStateType == MyEnum.GuildWarStateType.None)
        {
            // Leaving the war entirely pushes an empty GuildWarId into the account's guild data.
            var jGuildData = new JSONClass();
            jGuildData["GuildWarId"] = string.Empty;
            MonoBehaviourSingleton<MyAccountInfo>.Instance.SetGuildData(jGuildData, false);
        }

        // The phase must be stored before the schedule is rebuilt and searched, because the search
        // only matches windows of this phase; the order is zeroed so a stale entry index is not
        // reused when no window matches.
        _guildWarStateType = guildWarStateType;
        _guildWarTimesCount = 0;
        _guildWarTimesOrder = 0;
        _guildWarLifecycleCount = 0;

        GuildWarLifecycleData = jGuildWarLifecycleData;
        SetLifecycleTimes(GuildWarLifecycleData["Times"].AsArray);
        GuildWarState guildWarState = GetCurrentGuildWarState();

        switch (guildWarState.GuildWarStateType)
        {
            case MyEnum.GuildWarStateType.Ready:
            break;

            case MyEnum.GuildWarStateType.Prepare:
            break;

            case MyEnum.GuildWarStateType.Match:
            case MyEnum.GuildWarStateType.FirstHalf:
            case MyEnum.GuildWarStateType.Break:
            case MyEnum.GuildWarStateType.SecondHalf:
            break;

            case MyEnum.GuildWarStateType.Reward:
            break;

            default:
            break;
        }
        
        // Forced so subscribers refresh even when the chosen window is the same instance as
        // before.
        GuildWarState.SetValueAndForceNotify(guildWarState);
    }
    #endregion
    #region Data

    /// <summary>
    /// The flag is set before refreshing so this first payload reaches SetGuildWarData and builds
    /// the indexes.
    /// </summary>
    public void InitGuildWarData(JSONNode jGuildWarData)
    {
        GuildWarDataInitialized = true;
        RefreshGuildWarData(jGuildWarData);
    }

    /// <summary>
    /// Empties the merged document in place and removes the attack-team keys entirely, unlike
    /// ClearGuildWarData, which keeps them. Afterwards payloads are only merged until
    /// InitGuildWarData runs again.
    /// </summary>
    public void ResetGuildWarData()
    {
        GuildWarData.Value.AsObject.Clear();

        // Clear의 호출 대상
        foreach (var keyValuePair in MyGuildAttackTeams_ByNickname)
        {
            keyValuePair.Value.Clear();
        }

        MyGuildAttackTeams_ByNickname.Clear();

        ClearGuildWarData();
        GuildWarDataInitialized = false;
    }

    /// <summary>
    /// Empties every index, keeping the per-side and per-spot keys seeded by the constructor and
    /// the nickname keys of MyGuildAttackTeams_ByNickname, and resets GuildWarEnd.
    /// </summary>
    public void ClearGuildWarData()
    {
        SpotDatas.Clear();
        SpotDatas_BySpotNUmber.Clear();

        foreach (var keyValuePair in SpotDatas_ByGuildWarTeamType)
        {
            keyValuePair.Value.Clear();
        }

        foreach (var keyValuePair in DefenceTeams_BySpotNUmber)
        {
            keyValuePair.Value.Clear();
        }

        foreach (var keyValuePair in MyGuildAttackTeams_ByNickname)
        {
            keyValuePair.Value.Clear();
        }

        MyGuildMemberDatas.Clear();

        GuildWarTeamTypes_ByNickname.Clear();
        GuildWarTeamTypes_ByGuildId.Clear();
        GuildDatas_ByGuildWarTeamType.Clear();

        GuildWarEnd.Value = false;
    }

    /// <summary>
    /// Merges a delta payload into the stored document one section at a time. Within each section
    /// entries are matched by a key, those with Count 0 are removed, matches are updated and the
    /// rest appended. Sections absent from the payload stay as stored.
    /// </summary>
    public void RefreshGuildWarData(JSONNode jGuildWarData)
    {
        // This is the ReactiveProperty's current node itself, so every edit below changes the
        // published value.
        var orgGuildWarData = GuildWarData.Value;

        if (jGuildWarData.ContainsKey("CreatedAt"))
        {
            orgGuildWarData["CreatedAt"] = jGuildWarData["CreatedAt"];
        }

        if (jGuildWarData.ContainsKey("Id"))
        {
            orgGuildWarData["Id"] = jGuildWarData["Id"];
        }

        if (jGuildWarData.ContainsKey("GuildWarEnd"))
        {
            // 길드전 종료
            if (!orgGuildWarData["GuildWarEnd"].AsBool && jGuildWarData["GuildWarEnd"].AsBool)
            {
                JSONNode jMyGuildData = null;
                JSONNode jOtherGuildData = null;
                // 내 길드와 상대 길드를 찾는다.
                JSONArray jGuilds = jGuildWarData["Guilds"].AsArray;
                // Any guild other than the account's own is taken as the opponent; with more than
                // one, the last one in the array is used.
                for (int i = 0; i < jGuilds.Count; ++i)
                {
                    var jGuild = jGuilds[i];
                    if (jGuild["GuildId"].Value == MonoBehaviourSingleton<MyAccountInfo>.Instance.GuildInfo.Value.GuildId)
                    {
                        jMyGuildData = jGuild;
                    }
                    else 
                    {
                        jOtherGuildData = jGuild;
                    }
                }

                Action<MyEnum.WinType> onChat = (winType_) => 
                {
                    if (winType_ == MyEnum.WinType.Win || winType_ == MyEnum.WinType.WinByDefault)
                    {
                        AddChatMsg("Victory");
                    }
                    else
                    {
                        AddChatMsg("Defeat");
                    }
                };

                MyEnum.WinType winType = MyEnum.WinType.Win;
                // A payload with no opponent counts as a win by default and is announced
                // immediately.
                if (jOtherGuildData == null) // 부전승
                {
                    winType = MyEnum.WinType.WinByDefault;
                    onChat(winType);
                }
                else
                {
                    // Result by VictoryPoint: 5 against 3 is Win, 3 against 5 Defeat, 4 against 4
                    // Draw, which onChat reports as Defeat because only Win and WinByDefault count
                    // as victory.
                    int iMyVitoryPoint = jMyGuildData["VictoryPoint"].AsInt;
                    int iOtherVitoryPoint = jOtherGuildData["VictoryPoint"].AsInt;
                    if (iMyVitoryPoint > iOtherVitoryPoint) // 승리
                    {
                        winType = MyEnum.WinType.Win;
                    } 
                    else if (iMyVitoryPoint < iOtherVitoryPoint) // 패배
                    {
                        winType = MyEnum.WinType.Defeat;
                    } 
                    else // 무승부
                    {
                        winType = MyEnum.WinType.Draw;
                    }

                    // 상대 길드 정보를 확실하게 알고자 await 했으나, 상대가 길드정보를 탈퇴하면 더이상 요청 응답이 안옴. 기다리다가 웹소켓이 닫김.
                    GuildInfo jGuildInfo = GuildInfoManager.GetGuildInfo(jOtherGuildData["GuildId"].Value, false);
                    // The notice waits for the first GuildInfoUpdated from the opponent's guild
                    // info, and Take(1) ends the subscription after it; if that never emits, no
                    // notice is sent.
                    jGuildInfo.GuildInfoUpdated
                        .Take(1)
                        .Subscribe(_ =>
                        {
                            onChat(winType);
                        });
                }
            }

            orgGuildWarData["GuildWarEnd"] = jGuildWarData["GuildWarEnd"];
        }

        #region 길드
        if (jGuildWarData.ContainsKey("Guilds"))
        {
            if (!orgGuildWarData.ContainsKey("Guilds"))
            {
                orgGuildWarData["Guilds"] = new JSONArray();
            }

            // Guild entries are matched by GuildId.
            var jArrayTemp = orgGuildWarData["Guilds"].AsArray;
            var jNewGuilds = jGuildWarData["Guilds"].AsArray;
            for (int i = 0; i < jNewGuilds.Count; ++i)
            {
                var item = jNewGuilds[i];

                bool bContains = false;
                bool bDeletedData = item.ContainsKey("Count") && item["Count"].AsInt == 0;
                for (int j = 0; j < jArrayTemp.Count; ++j)
                {
                    var jTemp = jArrayTemp[j];
                    if (item["GuildId"].Value == jTemp["GuildId"].Value)
                    {
                        if (bDeletedData)
                        {
                            // Removing at j is only sound because the loop breaks right after;
                            // continuing would skip the element that moves into slot j.
                            jArrayTemp.Remove(j);
                        }
                        else
                        {
                            jTemp.Update(item);
                        }
                        bContains = true;
                        break;
                    }
                }

                if (!bContains)
                {
                    jArrayTemp.Add(item);
                }
            }
        }
        #endregion

        #region Members
        if (jGuildWarData.ContainsKey("Members"))
        {
            if (!orgGuildWarData.ContainsKey("Members"))
            {
                orgGuildWarData["Members"] = new JSONArray();
            }

            var jArrayTemp = orgGuildWarData["Members"].AsArray;
            var jNewMembers = jGuildWarData["Members"].AsArray;
            for (int i = 0; i < jNewMembers.Count; ++i)
            {
                var item = jNewMembers[i];
                string sNickname = item["Nickname"].Value;

                // Member entries are matched by Nickname.
                var jTempMember = jArrayTemp.Find(item1 => item1["Nickname"].Value == sNickname);
                bool bContains = (jTempMember != null);
                if (bContains)
                {
                    bool bDeleteData = item.ContainsKey("Count") && item["Count"].AsInt == 0;
                    if (bDeleteData)
                    {
                        jArrayTemp.Remove(jTempMember);
                    }
                    else
                    {
                        jTempMember.Update(item);
                    }
                }
                
                if (!bContains)
                {
                    jArrayTemp.Add(item);
                }
            }
        }
        #endregion

        #region GuildWarSpot
        if (jGuildWarData.ContainsKey("Spots"))
        {
            if (!orgGuildWarData.ContainsKey("Spots"))
            {
                orgGuildWarData["Spots"] = new JSONArray();
            }

            var jArraySpotTemp = orgGuildWarData["Spots"].AsArray;
            var jNewSpots = jGuildWarData["Spots"].AsArray;
            // A first full snapshot is recognized when nothing is stored yet and the payload has
            // one entry per spot in the spot info table; capture notices are suppressed for it.
            bool bInitialSpotData = jArraySpotTemp.Count == 0 && jNewSpots.Count == TableUtils.Tables.GuildWarSpotInfo.GetTable().Keys.Count();
            for (int i = 0; i < jNewSpots.Count; ++i)
            {
                var item = jNewSpots[i];

                bool bContains = false;
                bool bDeletedData = item.ContainsKey("Count") && item["Count"].AsInt == 0;
                for (int j = 0; j < jArraySpotTemp.Count; ++j)
                {
                    var jTemp = jArraySpotTemp[j];
                    if (item["SpotNumber"].Value == jTemp["SpotNumber"].Value)
                    {
                        if (bDeletedData)
                        {
                            jArraySpotTemp.Remove(j);
                        }
                        else
                        {
                            // A capture notice needs a running war, a known previous owner and a
                            // non-empty, different new owner, and must be checked before Update
                            // overwrites the stored owner. Example: stored owner G1 and incoming
                            // owner equal to the account's guild give SpotWin with the spot number
                            // and translated name.
                            if (!GuildWarEnd.Value && !bInitialSpotData && jTemp.ContainsKey("OwnerGuildId") && item.ContainsKey("OwnerGuildId") &&
                                !string.IsNullOrEmpty(item["OwnerGuildId"].Value) && jTemp["OwnerGuildId"].Value != item["OwnerGuildId"].Value)
                            {
                                string sSpotNumber = item["SpotNumber"].Value;
                                string sSpotName = CustomText.translateText(TableUtils.Tables.GuildWarSpotTypeInfo.GetBySpotNumber(sSpotNumber)["Name"].Value);
                                string sMsgKey = item["OwnerGuildId"].Value == MonoBehaviourSingleton<MyAccountInfo>.Instance.GuildInfo.Value.GuildId ? "SpotWin" : "SpotLose";
                                AddChatMsg(sMsgKey, sSpotNumber, sSpotName);
                            }

                            jTemp.Update(item);
                        }
                        bContains = true;
                        break;
                    }
                }

                if (!bContains)
                {
                    jArraySpotTemp.Add(item);
                }
            }
        }
        #endregion

        #region AttackTeams
        if (jGuildWarData.ContainsKey("AttackTeams"))
        {
            if (!orgGuildWarData.ContainsKey("AttackTeams"))
            {
                orgGuildWarData["AttackTeams"] = new JSONArray();
            }

            var jArrayTemp = orgGuildWarData["AttackTeams"].AsArray;
            var jNewAttackTeams = jGuildWarData["AttackTeams"].AsArray;
            for (int i = 0; i < jNewAttackTeams.Count; ++i)
            {
                var item = jNewAttackTeams[i];

                bool bContains = false;
                bool bDeletedData = item.ContainsKey("Count") && item["Count"].AsInt == 0;
                for (int j = 0; j < jArrayTemp.Count; ++j)
                {
                    var jTemp = jArrayTemp[j];
                    // Attack teams are identified by nickname plus team number, so one member can
                    // hold several entries.
                    if ((item["Nickname"].Value == jTemp["Nickname"].Value) && (item["TeamNumber"].Value == jTemp["TeamNumber"].Value))
                    {
                        if (bDeletedData)
                        {
                            jArrayTemp.Remove(j);
                        }
                        else
                        {
                            jTemp.Update(item);
                        }
                        bContains = true;
                        break;
                    }
                }

                if (!bContains)
                {
                    jArrayTemp.Add(item);
                }
            }
        }
        #endregion

        #region DefenceTeams
        if (jGuildWarData.ContainsKey("DefenceTeams"))
        {
            if (!orgGuildWarData.ContainsKey("DefenceTeams"))
            {
                orgGuildWarData["DefenceTeams"] = new JSONArray();
            }

            var jArrayTemp = orgGuildWarData["DefenceTeams"].AsArray;
            var jNewDefenceTeams = jGuildWarData["DefenceTeams"].AsArray;
            for (int i = 0; i < jNewDefenceTeams.Count; ++i)
            {
                var item = jNewDefenceTeams[i];

                bool bContains = false;
                bool bDeletedData = item.ContainsKey("Count") && item["Count"].AsInt == 0;
                for (int j = 0; j < jArrayTemp.Count; ++j)
                {
                    var jTemp = jArrayTemp[j];
                    // Defence teams use the same nickname plus team number key as attack teams.
                    if ((item["Nickname"].Value == jTemp["Nickname"].Value) && (item["TeamNumber"].Value == jTemp["TeamNumber"].Value))
                    {
                        if (bDeletedData)
                        {
                            jArrayTemp.Remove(j);
                        }
                        else
                        {
                            jTemp.Update(item);
                        }
                        bContains = true;
                        break;
                    }
                }

                if (!bContains)
                {
                    jArrayTemp.Add(item);
                }
            }
        }
        #endregion

        #region GameResult
        if (jGuildWarData.ContainsKey("GameResults"))
        {
            if (!orgGuildWarData.ContainsKey("GameResults"))
            {
                orgGuildWarData["GameResults"] = new JSONArray();
            }

            var jArrayTemp = orgGuildWarData["GameResults"].AsArray;
            var jNewGameResults = jGuildWarData["GameResults"].AsArray;
            for (int i = 0; i < jNewGameResults.Count; ++i)
            {
                var item = jNewGameResults[i];

                bool bContains = false;
                bool bDeletedData = item.ContainsKey("Count") && item["Count"].AsInt == 0;
                for (int j = 0; j < jArrayTemp.Count; ++j)
                {
                    var jTemp = jArrayTemp[j];
                    // Game results are matched by ReplayId.
                    if (item["ReplayId"].Value == jTemp["ReplayId"].Value)
                    {
                        if (bDeletedData)
                        {
                            jArrayTemp.Remove(j);
                        }
                        else
                        {
                            jTemp.Update(item);
                        }
                        bContains = true;
                        break;
                    }
                }

                if (!bContains)
                {
                    jArrayTemp.Add(item);
                }
            }
        }
        #endregion

        // Before InitGuildWarData, payloads are only merged, and re-indexing and notification wait
        // for initialization.
        if (!GuildWarDataInitialized)
        {
            return;
        }

        SetGuildWarData(orgGuildWarData);
    }

    /// <summary>
    /// 길드전 정보 setter
    /// </summary>
    private void SetGuildWarData(JSONNode jGuildWarData)
    {
        // Rebuilds every index from the merged document after clearing them; the clear resets
        // GuildWarEnd, which is then read back from the document.
        ClearGuildWarData();
        GuildWarEnd.Value = jGuildWarData["GuildWarEnd"].AsBool;

        // 길드 데이터
        var jGuilds = jGuildWarData["Guilds"].AsArray;
        for (int i = 0; i < jGuilds.Count; ++i)
        {
            var jGuild = jGuilds[i];
            // The first guild is side A and each later one B; Dictionary.Add throws on a repeated
            // side or GuildId, so the document can hold at most two distinct guilds.
            var guildWarType = i == 0 ? MyEnum.GuildWarTeamType.A : MyEnum.GuildWarTeamType.B;
            GuildDatas_ByGuildWarTeamType.Add(guildWarType, jGuild);
            GuildWarTeamTypes_ByGuildId.Add(jGuild["GuildId"].Value, guildWarType);
        }

        // 진영 데이터
        var jPlaces = jGuildWarData["Spots"].AsArray;
        for (int i = 0; i < jPlaces.Count; ++i)
        {
            var item = jPlaces[i];
            SpotDatas.Add(item);
            SpotDatas_BySpotNUmber.Add((i + 1).ToString(), item);
            // Owners are mapped through GetGuildWarTeamType, so unowned spots and spots of unknown
            // guilds are grouped under C.
            var guildWarTeamType = GetGuildWarTeamType(item["OwnerGuildId"].Value);
            SpotDatas_ByGuildWarTeamType[guildWarTeamType].Add(item);
        }

        // 수비대
        var jDefenceTeams = jGuildWarData["DefenceTeams"].AsArray;
        for (int i = 0; i < jDefenceTeams.Count; ++i)
        {
            var item = jDefenceTeams[i];

            string sSpotNumber = item["SpotNumber"].Value;
            // The indexer throws for a spot number that was not in the spot info table when the
            // constructor seeded the keys.
            var defenceTeams = DefenceTeams_BySpotNUmber[sSpotNumber];
            defenceTeams.Add(item);
        }

        string sMyGuildId = MonoBehaviourSingleton<MyAccountInfo>.Instance.GuildInfo.Value.GuildId;

        // 내 길드원들
        var jMembers = jGuildWarData["Members"].AsArray;
        for (int i = 0; i < jMembers.Count; ++i)
        {
            var item = jMembers[i];
            string sGuildId = item["GuildId"].Value;
            string sNickname = item["Nickname"].Value;
            if (sGuildId == sMyGuildId)
            {
                MyGuildMemberDatas.Add(item);

                // Keys survive ClearGuildWarData, so this check avoids a duplicate Add when
                // re-indexing.
                if (!MyGuildAttackTeams_ByNickname.ContainsKey(sNickname))
                {
                    MyGuildAttackTeams_ByNickname.Add(sNickname, new List<JSONNode>());
                }
            }

            // The member's guild must be among the indexed Guilds, or the lookup throws; the first
            // entry for a nickname decides its side.
            if (!GuildWarTeamTypes_ByNickname.ContainsKey(sNickname))
            {
                GuildWarTeamTypes_ByNickname.Add(sNickname, GuildWarTeamTypes_ByGuildId[sGuildId]);
            }
        }

        // Runs after the nickname-to-side map is rebuilt, since membership is read from it.
        UpdateAmIGuildWarMember();

        // 공격대
        var jAttacks = jGuildWarData["AttackTeams"].AsArray;
        for (int i = 0; i < jAttacks.Count; ++i)
        {
            var item = jAttacks[i];
            string sGuildId = item["GuildId"].Value;
            if (sGuildId == sMyGuildId)
            {
                string sNickname = item["Nickname"].Value;
                // The owner of an attack team from the account's guild must be listed in Members
                // under that guild, or this lookup throws.
                var attackTeams = MyGuildAttackTeams_ByNickname[sNickname];
                attackTeams.Add(item);
            }
        }

        // Resolved only after the guild index is built; an account guild missing from it gives C,
        // and the opponent then becomes A.
        MyGuildWarTeamType = GetGuildWarTeamType(MonoBehaviourSingleton<MyAccountInfo>.Instance.GuildInfo.Value.GuildId);
        OtherGuildWarTeamType = MyGuildWarTeamType == MyEnum.GuildWarTeamType.A ? MyEnum.GuildWarTeamType.B : MyEnum.GuildWarTeamType.A;

        // After the end, the active spot sets keep their last computed contents.
        if (!GuildWarEnd.Value)
        {
            UpdateActiveSpots();
        }

        // The same node is passed back, so only a forced notify reaches subscribers.
        GuildWarData.SetValueAndForceNotify(GuildWarData.Value);
    }

    /// <summary>
    /// Recomputes the spots each side reaches from the starting spot given by
    /// Util.GetGuildWarSpotNumber, moving only through spots it owns. The visited set is cleared
    /// between sides so the second walk is not blocked by spots the first one saw. A side with no
    /// guild data keeps an empty set.
    /// </summary>
    private void UpdateActiveSpots()
    {
        _activeSpots[MyEnum.GuildWarTeamType.A].Clear();
        _activeSpots[MyEnum.GuildWarTeamType.B].Clear();
        _processedSpots.Clear();

        var jMyGuildData = GetGuildData(MyGuildWarTeamType);
        if (jMyGuildData != null)
        {
            var guildId = jMyGuildData["GuildId"].Value;
            var spotNumber = Util.GetGuildWarSpotNumber(MyGuildWarTeamType, 1).ToString();
            var activeSpots = _activeSpots[MyGuildWarTeamType];
            SetActiveSpot(guildId, spotNumber, activeSpots);
        }

        _processedSpots.Clear();

        var jOtherGuildData = GetGuildData(OtherGuildWarTeamType);
        if (jOtherGuildData != null)
        {
            var guildId = jOtherGuildData["GuildId"].Value;
            var spotNumber = Util.GetGuildWarSpotNumber(OtherGuildWarTeamType, 1).ToString();
            var activeSpots = _activeSpots[OtherGuildWarTeamType];
            SetActiveSpot(guildId, spotNumber, activeSpots);
        }
    }

    /// <summary>
    /// Depth-first walk: a spot becomes active only if the guild owns it, and only owned spots
    /// continue to their AttackableSpots from the spot info table. Spots are marked visited whether
    /// owned or not, which also stops cycles. Example: start 1 owned with attackable [2, 3], and 2
    /// owned but 3 not, gives active {1, 2}.
    /// </summary>
    private void SetActiveSpot(string guildId, string spotNumber, HashSet<string> activeSpots)
    {
        if (_processedSpots.Contains(spotNumber))
        {
            return;
        }

        _processedSpots.Add(spotNumber);

        // Throws if a spot number reached through the table is missing from the indexed Spots.
        var jSpotInfo = SpotDatas_BySpotNUmber[spotNumber];
        if (jSpotInfo["OwnerGuildId"].Value == guildId)
        {
            activeSpots.Add(spotNumber);

            var jGuildWarSpotInfo = TableUtils.Tables.GuildWarSpotInfo.Get(spotNumber);
            var jAttackableSpotsInfo = jGuildWarSpotInfo["AttackableSpots"].AsArray;
            for (int j = 0; j < jAttackableSpotsInfo.Count; ++j)
            {
                var attackableSpotNumber = jAttackableSpotsInfo[j].Value;
                SetActiveSpot(guildId, attackableSpotNumber, activeSpots);
            }
        }
    }

    /// <summary>
    /// True when the spot is not in the side's reachable set; for C only the preset numbers count
    /// as reachable.
    /// </summary>
    public bool IsIsolatedSpot(MyEnum.GuildWarTeamType guildWarTeamType, string spotNumber)
    {
        return !_activeSpots[guildWarTeamType].Contains(spotNumber);
    }

    #endregion

    #region Lifecycle

    /// <summary>
    /// Expands each schedule entry into six consecutive windows, each ending where the next begins
    /// and Reward ending at EndTime. Example: 3 entries give 18 windows, with entry 2 in slots 12
    /// to 17.
    /// </summary>
    private void SetLifecycleTimes(JSONArray times)
    {
        GuildWarStates.Clear();

        _guildWarLifecycleCount = 0;
        _guildWarTimesCount = times.Count;

        for (int i = 0; i < times.Count; ++i)
        {
            int timesOrder = i;
            var item = times[i];
            var prepare = new GuildWarState(timesOrder, MyEnum.GuildWarStateType.Prepare,
                item["PrepareStartTime"].Value, item["MatchStartTime"].Value);
            var match = new GuildWarState(timesOrder, MyEnum.GuildWarStateType.Match,
                item["MatchStartTime"].Value, item["FirstHalfStartTime"].Value);
            var firstHalf = new GuildWarState(timesOrder, MyEnum.GuildWarStateType.FirstHalf,
                item["FirstHalfStartTime"].Value, item["BreakStartTime"].Value);
            var breakTime = new GuildWarState(timesOrder, MyEnum.GuildWarStateType.Break,
                item["BreakStartTime"].Value, item["SecondHalfStartTime"].Value);
            var secondHalf = new GuildWarState(timesOrder, MyEnum.GuildWarStateType.SecondHalf,
                item["SecondHalfStartTime"].Value, item["RewardStartTime"].Value);
            var reward = new GuildWarState(timesOrder, MyEnum.GuildWarStateType.Reward,
                item["RewardStartTime"].Value, item["EndTime"].Value);
            GuildWarStates.Add(prepare);
            GuildWarStates.Add(match);
            GuildWarStates.Add(firstHalf);
            GuildWarStates.Add(breakTime);
            GuildWarStates.Add(secondHalf);
            GuildWarStates.Add(reward);

            // Set once, after the first entry, to 6.
            if (_guildWarLifecycleCount == 0)
            {
                _guildWarLifecycleCount = GuildWarStates.Count;
            }
        }
    }

    /// <summary>
    /// Among windows of the stored phase, picks the one whose midpoint is closest to server time
    /// and records its entry index. Windows more than 7 days away are ignored, and if none
    /// qualifies the default is returned. Example: Break from 12:00 to 12:10 has midpoint 12:05, so
    /// at 12:02 the gap is 180 seconds.
    /// </summary>
    private GuildWarState GetCurrentGuildWarState()
    {
        GuildWarState state = DefaultGuildWarState;

        // 현재 진행중인 길드전 정보 찾기
        double leastTotalSecondsGap = TimeSpan.FromDays(7).TotalSeconds;
        for (int i = 0; i < GuildWarStates.Count; ++i)
        {
            var guildWarState = GuildWarStates[i];
            if (guildWarState.GuildWarStateType == _guildWarStateType)
            {
                var halfGuildWarLifecycleSpan = guildWarState.EndAt - guildWarState.StartAt;
                var halfDateTime = guildWarState.StartAt.AddSeconds(halfGuildWarLifecycleSpan.TotalSeconds / 2d);
                var gap = TimeManager.GetLeftServerTimeTo(halfDateTime);
                double totalSeconds = Mathf.Abs((float)gap.TotalSeconds);
                if (totalSeconds < leastTotalSecondsGap)
                {
                    leastTotalSecondsGap = totalSeconds;
                    // Reached only when windows exist, so the divisor is 6; slot 13 gives entry 2.
                    _guildWarTimesOrder = i / _guildWarLifecycleCount;
                    state = guildWarState;
                }
            }
        }

        return state;
    }

    /// <summary>
    /// Searches only the six windows of the current entry; with an empty schedule the range is
    /// empty and the default is returned.
    /// </summary>
    public GuildWarState GetGuildWarStateBy(MyEnum.GuildWarStateType guildWarStateType)
    {
        for (int i = _guildWarLifecycleCount * _guildWarTimesOrder;
            i < _guildWarLifecycleCount * (_guildWarTimesOrder + 1);
            ++i)
        {
            var guildWarState = GuildWarStates[i];
            if (guildWarState.GuildWarStateType == guildWarStateType)
            {
                return guildWarState;
            }
        }

        return DefaultGuildWarState;
    }

    /// <summary>
    /// Uses the same range as GetGuildWarStateBy and returns a default DateTime when the phase is
    /// not found.
    /// </summary>
    public DateTime GetGuildWarStateEndAt(MyEnum.GuildWarStateType guildWarStateType)
    {
        for (int i = _guildWarLifecycleCount * _guildWarTimesOrder;
            i < _guildWarLifecycleCount * (_guildWarTimesOrder + 1);
            ++i)
        {
            var guildWarState = GuildWarStates[i];
            if (guildWarState.GuildWarStateType == guildWarStateType)
            {
                return guildWarState.EndAt;
            }
        }
        return new DateTime();
    }

    /// <summary>
    /// Returns the Reward start of the previous entry, wrapping from entry 0 to the last. When the
    /// wrap lands on the current entry, which happens with a single entry, it shifts back 7 days.
    /// Example: 3 entries at order 0 use entry 2 unshifted, while 1 entry uses entry 0 minus 7
    /// days.
    /// </summary>
    public DateTime GetPrevRewardStartAt()
    {
        var guildWarStateType = MyEnum.GuildWarStateType.Reward;
        int timesOrder = 0;
        if (_guildWarTimesOrder <= 0)
        {
            timesOrder = _guildWarTimesCount - 1;
        }
        else
        {
            timesOrder = _guildWarTimesOrder - 1;
        }

        GuildWarState guildWarState = DefaultGuildWarState;
        for (int i = _guildWarLifecycleCount * timesOrder;
            i < _guildWarLifecycleCount * (timesOrder + 1);
            ++i)
        {
            var guildWarState2 = GuildWarStates[i];
            if (guildWarState2.GuildWarStateType == guildWarStateType)
            {
                guildWarState = guildWarState2;
                break;
            }
        }

        double subtractingDays = 0d;
        if (timesOrder == _guildWarTimesOrder)
        {
            subtractingDays = -7;
        }

        return guildWarState.StartAt.AddDays(subtractingDays);
    }

    #endregion

    #region GuildWarResult
    public void SetGuildWarResultData(JSONNode jGuildWarResultData)
    {
        // Since && binds tighter than ||, a result carrying Win is announced and ends the war in
        // two cases. The first is that IsSetDataOneMore is set, no Id is stored and the payload
        // brings a non-empty Id. The second is that a stored Id exists and the payload's Id
        // differs. A repeat of the stored Id announces nothing.
        if (GuildWarResultData.Value.IsSetDataOneMore && string.IsNullOrEmpty(GuildWarResultData.Value.Id) &&
            jGuildWarResultData.ContainsKey("Id") && !string.IsNullOrEmpty(jGuildWarResultData["Id"].Value) &&
            jGuildWarResultData.ContainsKey("Win") ||
            // 뒤늦게 채팅이 날아오는 건을 방지하기 위해
            !string.IsNullOrEmpty(GuildWarResultData.Value.Id) && jGuildWarResultData.ContainsKey("Id") &&
            GuildWarResultData.Value.Id != jGuildWarResultData["Id"].Value &&
            jGuildWarResultData.ContainsKey("Win"))
        {
            bool bIsMyGuildVictory = jGuildWarResultData["Win"].AsBool;
            
            AddChatMsg(bIsMyGuildVictory ? "Victory" : "Defeat");

            GuildWarEnd.Value = true;
        }

        // The stored result object is updated in place, so only the forced notify reaches
        // subscribers.
        GuildWarResultData.Value.SetData(jGuildWarResultData);
        GuildWarResultData.SetValueAndForceNotify(GuildWarResultData.Value);
    }

    public void ResetGuildWarResultData()
    {
        // Resets in place and re-publishes the same object with a forced notify.
        GuildWarResultData.Value.ResetData();
        GuildWarResultData.SetValueAndForceNotify(GuildWarResultData.Value);
    }

    #endregion

    /// <summary>
    /// Unknown guild ids, including empty owner strings, map to C.
    /// </summary>
    public MyEnum.GuildWarTeamType GetGuildWarTeamType(string guildId)
    {
        var guildWarTeamType = MyEnum.GuildWarTeamType.C;

        if (Instance.GuildWarTeamTypes_ByGuildId.ContainsKey(guildId))
        {
            guildWarTeamType = Instance.GuildWarTeamTypes_ByGuildId[guildId];
        }

        return guildWarTeamType;
    }

    public JSONNode GetGuildData(MyEnum.GuildWarTeamType guildWarTeamType)
    {
        if (GuildDatas_ByGuildWarTeamType.ContainsKey(guildWarTeamType))
        {
            return GuildDatas_ByGuildWarTeamType[guildWarTeamType];
        }

        return null;
    }

    /// <summary>
    /// The indexer is unguarded, so a nickname outside the war roster throws.
    /// </summary>
    public JSONNode GetGuildDataByNickname(string nickname)
    {
        var guildWarTeamType = GuildWarTeamTypes_ByNickname[nickname];
        return GetGuildData(guildWarTeamType);
    }

    /// <summary>
    /// Linear search over the account guild's roster; returns null when the nickname is absent.
    /// </summary>
    public JSONNode GetGuildWarMemberDataOfMyGuild(string nickname)
    {
        foreach (var jMemberItem in MyGuildMemberDatas)
        {
            if (jMemberItem["Nickname"].Value == nickname)
            {
                return jMemberItem;
            }
        }

        return null;
    }

    /// <summary>
    /// Builds a guild chat entry from the message table format for the key, formatted with args and
    /// tagged with the current system language, and hands it to ChatManager on the Guild tab; an
    /// empty key sends nothing.
    /// </summary>
    public void AddChatMsg(string msgKey, params object[] args)
    {
        if (string.IsNullOrEmpty(msgKey))
        {
            return;
        }

        var def = TableUtils.Tables.GuildWarMessageInfo.Get(msgKey, "Message");
        string msgFormat = def.Value;

        JSONNode jTempNode = new JSONClass();
        jTempNode["ChatType"] = MyEnum.PublicChatType.GuildMessage.ToString();
        jTempNode["Msg"] = Util.FormatTranslationString(msgFormat, args);
        jTempNode["Language"] = ConstVar.SupportSystemLanguages_AsString[SystemSetting.SystemLanguage];

        MonoBehaviourSingleton<ChatManager>.Instance.OnReceiveChat(MyEnum.ChatTabType.Guild, jTempNode, true);
    }

    /// <summary>
    /// Decides whether leaving the guild needs a warning. The answer is no when there is no war, or
    /// during Prepare before the guild applied. Otherwise it is yes only when the nickname is among
    /// applicants or in the war roster. The Prepare check has to come before the membership checks
    /// for that exemption to hold.
    /// </summary>
    public bool IsNeedGuildWarLeaveAlert(string nickName)
    {
        // 길드전과 전혀 관계 없는 사람이면 길드 탈퇴하더라도 팝업을 띄우지 않기 위해
        if (GuildWarState.Value.GuildWarStateType == MyEnum.GuildWarStateType.None)
        {
            return false;
        }
        // 길드전 신청하지 않은 상태로 우리 길드가 신청 기간이면 길드 탈퇴하더라도 팝업을 띄우지 않기 위해
        else if (GuildWarState.Value.GuildWarStateType == MyEnum.GuildWarStateType.Prepare && !IsApplicationCompleted) 
        {
            return false;
        }
        // 신청I/F상에 자신이 있거나
        else if (ApplicationMembers_ByNickname.ContainsKey(nickName)) 
        {
            return true;
        }
        // 진영I/F상에 자신이 있다면
        else if (GuildWarTeamTypes_ByNickname.ContainsKey(nickName))
        {
            return true;
        }

        return false;
    }
}
