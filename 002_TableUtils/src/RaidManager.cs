/*
 * Tracks the local player's raid party and two sets of pending party invites keyed by nickname,
 * each stamped with raid act, step and creation time. Party data and chat are JSON objects held in
 * reactive properties. The invite dictionaries are changed in place and then pushed again with
 * SetValueAndForceNotify so that subscribers react even though the reference stays the same.
 * Expiry adds a table-configured number of minutes to each invite's timestamp and compares the
 * result with now; it runs on demand or on the timer that SetExpireTick starts. Host and
 * membership checks read the "Members" array of the party JSON.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;
using UniRx;
using FluentTime;
using System.Linq;

public class RaidManager
{
  /// <summary>
  /// Created on first access through Instance and reused after that.
  /// </summary>
  private static RaidManager _instance;
  /// <summary>
  /// A value of 0 means not loaded yet, so GetRaidPartyInviteExpireMinutes reads the table again
  /// for as long as it stays 0.
  /// </summary>
  private float _raidPartyInviteExpireMinutes;
  /// <summary>
  /// One shared instance (Act 0, Step 0, default At) is returned for any missing nickname, so
  /// callers should treat it as read-only.
  /// </summary>
  private RaidInviteData EmptyRaidInviteData = new RaidInviteData();

  public ReactiveProperty<JSONClass> RaidPartyData = new ReactiveProperty<JSONClass>(new JSONClass());
  public ReactiveProperty<JSONArray> RaidPartyChatList = new ReactiveProperty<JSONArray>(new JSONArray());
  public ReactiveProperty<bool> IsNewRaidPartyAccept = new ReactiveProperty<bool>(false);
  /// <summary>
  /// Accept entries raise IsNewRaidPartyAccept and the lobby dialog; Request entries are what the
  /// host checks before inviting someone.
  /// </summary>
  public ReactiveProperty<Dictionary<string, RaidInviteData>> RaidPartyAccepts = new ReactiveProperty<Dictionary<string, RaidInviteData>>(new Dictionary<string, RaidInviteData>());
  public ReactiveProperty<Dictionary<string, RaidInviteData>> RaidPartyRequests = new ReactiveProperty<Dictionary<string, RaidInviteData>>(new Dictionary<string, RaidInviteData>());
  /// <summary>
  /// Holds both invite dictionaries, added in the constructor, so ExpireRaidPartyInvites can
  /// process them in one loop.
  /// </summary>
  private List<ReactiveProperty<Dictionary<string, RaidInviteData>>> _raidPartyAcceptsRequests = new List<ReactiveProperty<Dictionary<string, RaidInviteData>>>();
  /// <summary>
  /// A reused scratch list, because keys cannot be removed from a dictionary while it is being
  /// enumerated.
  /// </summary>
  private List<string> _expiredNicknames = new List<string>();
  private CompositeDisposable _disposibleForExpireTick = new CompositeDisposable();
  /// <summary>
  /// Maps host nickname to kick time; only the presence of a key is ever checked.
  /// </summary>
  private Dictionary<string, DateTime> _hostNicknamesThatKickedMe = new Dictionary<string, DateTime>();

  public RaidManager()
  {
    _raidPartyAcceptsRequests.Add(RaidPartyAccepts);
    _raidPartyAcceptsRequests.Add(RaidPartyRequests);
  }

  public static RaidManager Instance
  {
    get
    {
      if (_instance != null)
      {
        return _instance;
      }

      _instance = new RaidManager();

      return _instance;
    }
  }

  public RaidInviteData GetRaidInviteData(int act, int step, DateTime at)
  {
    return new RaidInviteData()
    {
      Act = act,
      Step = step,
      At = at,
    };
  }

  public string LastPartyMemberNickname { get; set; }

  /// <summary>
  /// Rounds the remaining time up to whole minutes with a minimum of 1, using TimeSpan.Minutes (the
  /// 0–59 component). Example: invite at 10:00, 5-minute expiry, now 10:02:30 gives a gap of 2m30s,
  /// so Minutes is 2 and the result is 3. A negative gap or one under a minute yields 1.
  /// </summary>
  public static string GetLeftTimeToInvite(DateTime at)
  {
    var gap = at.AddMinutes(Instance.GetRaidPartyInviteExpireMinutes()) - DateTime.Now;

    var str = string.Empty;
    var gapMinute = 1;
    if (gap.Minutes >= 1)
    {
      gapMinute += gap.Minutes;
    }

    str = Util.FormatTranslationString("Time_Min", gapMinute);
    return str;
  }

  /// <summary>
  /// act indexes RaidInfo directly, while step is 1-based; for example, step 1 reads
  /// PveGameIndices[0].
  /// </summary>
  public static string GetRaidName(int act, int step)
  {
    var raidInfos = JSONManager.GetSJObject("RaidInfo");

    var raidInfo = raidInfos[act];
    int pveInfoIndex = step - 1;
    var pveInfoKay = raidInfo["PveGameIndices"].AsArray[pveInfoIndex];
    var pveGameInfo = TableUtils.Tables.PveGameInfo.Get(pveInfoKay);
    return pveGameInfo["Name"].Value;
  }

  /// <summary>
  /// Empties the JSON objects in place, so subscribers are not notified.
  /// </summary>
  public void ClearRaidPartyData()
  {
    RaidPartyData.Value.Clear();
    RaidPartyChatList.Value.Clear();
  }

  public void ClearRaidPartyInvite()
  {
    RaidPartyRequests.Value.Clear();
  }

  /// <summary>
  /// The host is the HostNickname of the first member. Without a "Members" key the result is false.
  /// </summary>
  public bool AmIRaidPartyHost()
  {
    var result = false;

    var currentPartyData = Instance.RaidPartyData.Value;
    if (currentPartyData.ContainsKey("Members"))
    {
      var members = currentPartyData["Members"].AsArray;
      var host = members[0]["HostNickname"].Value;

      result = MyAccountInfo.Instance.Nickname.Value == host;
    }

    return result;
  }

  /// <summary>
  /// The "Members" key alone decides membership; its contents are not checked.
  /// </summary>
  public bool AmIInRaidParty()
  {
    var result = false;

    var currentPartyData = Instance.RaidPartyData.Value;
    if (currentPartyData.ContainsKey("Members"))
    {
      result = true;
    }

    return result;
  }

  /// <summary>
  /// Checks are made in order: in a party, then host, then already requested, then slot count. With
  /// one member the target is invitable; with two or more there is no free slot.
  /// </summary>
  public MyEnum.RaidPartyInvitableStateType GetMyRaidPartyInvitableStateType(string nickname)
  {
    MyEnum.RaidPartyInvitableStateType result;

    var currentPartyData = Instance.RaidPartyData.Value;
    if (currentPartyData.ContainsKey("Members"))
    {
      var members = currentPartyData["Members"].AsArray;
      var host = members[0]["HostNickname"].Value;

      if (MyAccountInfo.Instance.Nickname.Value == host)
      {
        var aleadyRequest = Instance.IsAleadyInvite(MyEnum.RaidPartyInviteType.Request, nickname);
        if (aleadyRequest)
        {
          result = MyEnum.RaidPartyInvitableStateType.RaidPartyInvitableStateType_InRaidRoom_AleadyInvitedTargetUser;
        }
        else
        {
          if (members.Count <= 1)
          {
            result = MyEnum.RaidPartyInvitableStateType.RaidPartyInvitableStateType_InRaidRoom_Invitable;
          }
          else
          {
            result = MyEnum.RaidPartyInvitableStateType.RaidPartyInvitableStateType_InRaidRoom_NoEmptyRaidPartyMemberSlot;
          }
        }
      }
      else
      {
        result = MyEnum.RaidPartyInvitableStateType.RaidPartyInvitableStateType_InRaidRoom_IAmNotHost;
      }
    }
    else
    {
      result = MyEnum.RaidPartyInvitableStateType.RaidPartyInvitableStateType_NotInRaidRoom;
    }

    return result;
  }

  public bool IsAleadyInvite(MyEnum.RaidPartyInviteType raidPartyInviteType, string nickname)
  {
    var reactiveDictionary = raidPartyInviteType == MyEnum.RaidPartyInviteType.Accept ? RaidPartyAccepts : RaidPartyRequests;
    return reactiveDictionary.Value.ContainsKey(nickname);
  }

  public RaidInviteData GetInvitedDateTime(MyEnum.RaidPartyInviteType raidPartyInviteType, string nickname)
  {
    var reactiveDictionary = raidPartyInviteType == MyEnum.RaidPartyInviteType.Accept ? RaidPartyAccepts : RaidPartyRequests;
    if (reactiveDictionary.Value.ContainsKey(nickname))
    {
      return reactiveDictionary.Value[nickname];
    }

    return EmptyRaidInviteData;
  }

  /// <summary>
  /// A duplicate nickname is ignored and keeps its original timestamp. act and step default to 0,
  /// and for Accept they go to GetRaidName.
  /// </summary>
  public void AddRaidPartyInvite(MyEnum.RaidPartyInviteType raidPartyInviteType, string nickname, int act = 0, int step = 0)
  {
    var reactiveDictionary = raidPartyInviteType == MyEnum.RaidPartyInviteType.Accept ? RaidPartyAccepts : RaidPartyRequests;
    if (reactiveDictionary.Value.ContainsKey(nickname))
    {
      return;
    }

    var raidData = GetRaidInviteData(act, step, DateTime.Now);
    reactiveDictionary.Value.Add(nickname, raidData);
    // The dictionary reference is unchanged, so a plain assignment to Value would not notify
    // subscribers.
    reactiveDictionary.SetValueAndForceNotify(reactiveDictionary.Value);

    if (raidPartyInviteType == MyEnum.RaidPartyInviteType.Accept)
    {
      IsNewRaidPartyAccept.Value = true;

      // The dialog appears only in the lobby, but the new-invite flag is set in any scene.
      if (LoadScene.CurrentActiveSceneType.Value == MyEnum.ActiveSceneType.LobbyScene)
      {
        DialogManager.Instance.CreateMessage("InvitedFromRaidParty", nickname, GetRaidName(act, step));
      }
    }
  }

  public void RemoveRaidPartyInvite(MyEnum.RaidPartyInviteType raidPartyInviteType, string nickname)
  {
    var reactiveDictionary = raidPartyInviteType == MyEnum.RaidPartyInviteType.Accept ? RaidPartyAccepts : RaidPartyRequests;
    if (reactiveDictionary.Value.ContainsKey(nickname))
    {
      reactiveDictionary.Value.Remove(nickname);
      reactiveDictionary.SetValueAndForceNotify(reactiveDictionary.Value);
    }
  }

  /// <summary>
  /// Ignores the stored time; any host ever recorded counts.
  /// </summary>
  public bool CheckIfHostKickedMeInLastXSeconds(string hostNickname)
  {
    if (_hostNicknamesThatKickedMe.ContainsKey(hostNickname))
    {
      return true;
    }

    return false;
  }

  /// <summary>
  /// Removing before adding refreshes the timestamp and avoids a duplicate-key exception.
  /// </summary>
  public void OnHostKickedMe(string hostNickname)
  {
    if (_hostNicknamesThatKickedMe.ContainsKey(hostNickname))
    {
      _hostNicknamesThatKickedMe.Remove(hostNickname);
    }
    _hostNicknamesThatKickedMe.Add(hostNickname, DateTime.Now);
  }

  /// <summary>
  /// An invite expires when its timestamp plus the expiry minutes is at or before now. Example:
  /// created at 10:00 with 5 minutes, checked at 10:05, gives a gap of 0, so it expires.
  /// Notification fires only for a dictionary that lost entries.
  /// </summary>
  public void ExpireRaidPartyInvites()
  {
    for (var i = 0; i < _raidPartyAcceptsRequests.Count; i++)
    {
      var dictionary = _raidPartyAcceptsRequests[i];
      _expiredNicknames.Clear();
      foreach (var item in dictionary.Value)
      {
        var gap = item.Value.At.AddMinutes(GetRaidPartyInviteExpireMinutes()) - DateTime.Now;
        if (gap.TotalSeconds <= 0)
        {
          _expiredNicknames.Add(item.Key);
        }
      }
      foreach (var item in _expiredNicknames)
      {
        dictionary.Value.Remove(item);
      }
      if (_expiredNicknames.Count > 0)
      {
        dictionary.SetValueAndForceNotify(dictionary.Value);
      }
    }
    _expiredNicknames.Clear();
    // The new-invite flag is cleared only when no Accept entries remain.
    if (RaidPartyAccepts.Value.Count == 0)
    {
      IsNewRaidPartyAccept.Value = false;
    }
  }

  /// <summary>
  /// Clearing first disposes any earlier timer, so repeated calls never run two timers at once;
  /// passing false just stops it.
  /// </summary>
  public void SetExpireTick(bool on)
  {
    _disposibleForExpireTick.Clear();
    if (on == false)
    {
      return;
    }

    Observable.Interval(ConstVar.RaidPartyInviteExpireRefreshMinutes)
      .Subscribe(_ =>
      {
        ExpireRaidPartyInvites();
      })
      .AddTo(_disposibleForExpireTick);
  }

  /// <summary>
  /// The first non-zero table value is cached for all later calls.
  /// </summary>
  private float GetRaidPartyInviteExpireMinutes()
  {
    if(_raidPartyInviteExpireMinutes == 0)
    {
      _raidPartyInviteExpireMinutes = TableUtils.Tables.UserConfigInfo.GetFloat("RaidPartyInviteExpireMinutes");
    }
    
    return _raidPartyInviteExpireMinutes;
  }

  public class RaidInviteData
  {
    public int Act;
    public int Step;
    public DateTime At;
  }
}
