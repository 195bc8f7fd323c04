/*
 * Holds the player's challenge quest progress parsed from SimpleJSON nodes and combines it with
 * the static tables in TableUtils.Tables to decide which rewards can be claimed.
 * ChallengeQuestDatas keeps per-quest state keyed by quest Index and per-pack state keyed by pack
 * Index, filled by the OnChanged handlers and SetQuestData. Pack objects read their chapter's
 * quest states back through the account singleton's ChallengeQuestDatas, so their answers depend
 * on Quests being filled. The OnChanged handlers and RemoveQuest force-notify Changed so observers
 * react even when its value is already true.
 */
using System.Linq;
using SimpleJSON;

public class ChallengeQuestData {
  #region Method
  public ChallengeQuestData(JSONNode jQuestData) {
    SetData(jQuestData);
  }
  #endregion

  #region Properties
  public string Id { get; private set; }
  public string Index { get; private set; }
  public bool IsRewarded { get; private set; }
  public int CurrentCount { get; private set; }

  public void SetData(JSONNode jQuestData) {
    Id = jQuestData["Id"].Value;
    Index = jQuestData["Index"].Value;
    // The server key is "Rewarded", not "IsRewarded".
    IsRewarded = jQuestData["Rewarded"].AsBool;
    CurrentCount = jQuestData["CurrentCount"].AsInt;
  }

  /// <summary>
  /// Claimable only when not yet rewarded, the Index exists in ChallengeQuestInfo, and CurrentCount
  /// reaches that row's Count; with Count 5, CurrentCount 5 gives true and 4 gives false.
  /// </summary>
  public bool IsRewardEnabled {
    get {
      if (IsRewarded) {
        return false;
      }

      if (!TableUtils.Tables.ChallengeQuestInfo.Containskey(Index)) {
        return false;
      }

      return CurrentCount >= TableUtils.Tables.ChallengeQuestInfo.Get(Index, "Count").AsInt;
    }
  }
  #endregion
}

public class ChallengeQuestPackData {
  #region Method
  public ChallengeQuestPackData(JSONNode jData) {
    SetData(jData);
  }

  #endregion

  #region Properties
  public string PackIndex { get; private set; }
  public int CurrentChapter { get; private set; }

  /// <summary>
  /// True once CurrentChapter has passed the pack's last chapter, e.g. last chapter 3 and
  /// CurrentChapter 4.
  /// </summary>
  public bool IsAllRewarded {
    get {
      var lastChapter = TableUtils.Tables.ChallengeQuestChapterRewardInfo.GetLastChapter(PackIndex);
      return CurrentChapter > lastChapter;
    }
  }

  /// <summary>
  /// Checks the chapter reward first, then each quest of the current chapter that has stored state.
  /// </summary>
  public bool IsAnyRewardEnabled {
    get {
      if (IsChapterRewardEnabled) {
        return true;
      }

      var chapterDataList = MonoBehaviourSingleton<MyAccountInfo>.Instance.ChallengeQuestDatas.GetQuestDatas(PackIndex, CurrentChapter);

      foreach (var data in chapterDataList) {
        if (data.IsRewardEnabled) {
          return true;
        }
      }

      return false;
    }
  }

  /// <summary>
  /// True only when the table lists at least one quest for the current chapter and every one has
  /// stored state marked rewarded; a quest with no stored state counts as not rewarded.
  /// </summary>
  public bool IsChapterRewardEnabled {
    get {
      var chapterDataList = TableUtils.Tables.ChallengeQuestInfo.GetQuestList(PackIndex, CurrentChapter);

      if (chapterDataList.Count <= 0) {
        return false;
      }

      foreach (var v in chapterDataList) {
        var questIndex = v["Index"].Value;
        var data = MonoBehaviourSingleton<MyAccountInfo>.Instance.ChallengeQuestDatas.GetQuestData(questIndex);

        if (data == null) {
          return false;
        }

        if (!data.IsRewarded) {
          return false;
        }
      }

      return true;
    }
  }
  #endregion

  #region Function
  public void SetData(JSONNode jPackData) {
    PackIndex = jPackData["Index"].Value;
    CurrentChapter = jPackData["CurrentChapter"].AsInt;
  }

  /// <summary>
  /// An empty quest list for CurrentChapter counts as completed, the opposite of
  /// IsChapterRewardEnabled's answer for the same case.
  /// </summary>
  public bool IsChapterCompleted() {
    var chapterDataList = TableUtils.Tables.ChallengeQuestInfo.GetQuestList(PackIndex, CurrentChapter);

    if (chapterDataList.Count <= 0) {
      return true;
    }

    return false;
  }

  /// <summary>
  /// Counts only quests that have stored state.
  /// </summary>
  public int GetRewardedQuestCount() {
    var count = 0;
    var chapterDataList = MonoBehaviourSingleton<MyAccountInfo>.Instance.ChallengeQuestDatas.GetQuestDatas(PackIndex, CurrentChapter);

    foreach (var data in chapterDataList) {
      if (data.IsRewarded) {
        count += 1;
      }
    }

    return count;
  }
  #endregion
}

public class ChallengeQuestDatas {
  #region Variable
  /// <summary>
  /// Only quest indexes found in ChallengeQuestInfo are added, through SetQuestData.
  /// </summary>
  public System.Collections.Generic.Dictionary<string, ChallengeQuestData> Quests = new System.Collections.Generic.Dictionary<string, ChallengeQuestData>();
  public UniRx.ReactiveProperty<bool> Changed = new UniRx.ReactiveProperty<bool>(false);

  #endregion

  #region Properties  
  public System.Collections.Generic.Dictionary<string, ChallengeQuestPackData> QuestPacks { get; private set; }

  #endregion

  #region Method
  public ChallengeQuestDatas() {
    QuestPacks = new System.Collections.Generic.Dictionary<string, ChallengeQuestPackData>();
  }

  #endregion

  #region Function
  /// <summary>
  /// Order becomes 100 for fully rewarded packs, -1 for packs with a claimable reward and 0
  /// otherwise, including packs with no state; OrderBy is stable, so ties keep table order. The key
  /// is written into the table's own nodes.
  /// </summary>
  public System.Collections.Generic.List<JSONNode> GetSortedQuestPackInfoList() {
    var resultList = new System.Collections.Generic.List<JSONNode>();
    resultList = TableUtils.Tables.ChallengeQuestPackInfo.GetTable().Childs.ToList();

    foreach (var packInfo in resultList) {
      var packIndex = packInfo["Index"].Value;
      if (QuestPacks.ContainsKey(packIndex)) {
        packInfo["Order"] = QuestPacks[packIndex].IsAllRewarded ? 100 : 0;

        // A claimable reward is looked for only when the pack is not fully rewarded.
        if (packInfo["Order"].AsInt == 0) {
          packInfo["Order"] = QuestPacks[packIndex].IsAnyRewardEnabled ? -1 : 0;
        }
      } else {
        packInfo["Order"] = 0;
      }
    }

    return resultList.OrderBy(j => j["Order"].AsInt).ToList();
  }

  public ChallengeQuestPackData GetQuestPackData(string questPackIndex) {
    if (QuestPacks.ContainsKey(questPackIndex)) {
      return QuestPacks[questPackIndex];
    }
    return null;
  }

  /// <summary>
  /// Without bRefresh, packs missing from the payload keep their old state; existing pack objects
  /// are updated in place so held references stay current. Changed fires even when "Packs" is
  /// absent.
  /// </summary>
  public void OnChangedData(JSONNode jData, bool bRefresh = false) {
    if (bRefresh) {
      QuestPacks.Clear();
    }

    if (jData.ContainsKey("Packs")) {
      foreach (JSONNode jPackData in jData["Packs"].AsArray) {
        if (QuestPacks.ContainsKey(jPackData["Index"].Value)) {
          QuestPacks[jPackData["Index"].Value].SetData(jPackData);
        } else {
          QuestPacks[jPackData["Index"].Value] = new ChallengeQuestPackData(jPackData);
        }
      }
    }

    Changed.SetValueAndForceNotify(true);
  }

  /// <summary>
  /// Same merge as OnChangedData, but jData is the pack array itself.
  /// </summary>
  public void OnChangedPack(JSONNode jData, bool bRefresh = false) {
    if (bRefresh) {
      QuestPacks.Clear();
    }

    foreach (JSONNode jPackData in jData.AsArray) {
      if (QuestPacks.ContainsKey(jPackData["Index"].Value)) {
        QuestPacks[jPackData["Index"].Value].SetData(jPackData);
      } else {
        QuestPacks[jPackData["Index"].Value] = new ChallengeQuestPackData(jPackData);
      }
    }

    Changed.SetValueAndForceNotify(true);
  }

  /// <summary>
  /// bRefresh clears only Quests; Changed fires once after the whole list.
  /// </summary>
  public void OnChangedList(JSONNode jData, bool bRefresh = false) {
    if (bRefresh) {
      Quests.Clear();
    }

    foreach (JSONNode jQuestData in jData.AsArray) {
      SetQuestData(jQuestData);
    }

    Changed.SetValueAndForceNotify(true);
  }

  /// <summary>
  /// Quests unknown to ChallengeQuestInfo are dropped without notifying. bSetChanged defaults to
  /// false so OnChangedList can notify once instead of per quest.
  /// </summary>
  public void SetQuestData(JSONNode jQuestData, bool bSetChanged = false) {
    var questIndex = jQuestData["Index"].Value;

    if (!TableUtils.Tables.ChallengeQuestInfo.Containskey(questIndex)) {
      return;
    }

    if (Quests.ContainsKey(questIndex)) {
      Quests[questIndex].SetData(jQuestData);
    } else {
      Quests.Add(questIndex, new ChallengeQuestData(jQuestData));
    }

    if (bSetChanged) {
      Changed.SetValueAndForceNotify(true);
    }
  }

  /// <summary>
  /// Notifies even when the index was not stored.
  /// </summary>
  public void RemoveQuest(string questIndex) {
    Quests.Remove(questIndex);
    Changed.SetValueAndForceNotify(true);
  }

  public ChallengeQuestData GetQuestData(string questIndex) {
    if (Quests.ContainsKey(questIndex)) {
      return Quests[questIndex];
    }
    return null;
  }

  /// <summary>
  /// Results follow table order; quests with no stored state are left out.
  /// </summary>
  public System.Collections.Generic.List<ChallengeQuestData> GetQuestDatas(string packIndex, int chapter) {
    var result = new System.Collections.Generic.List<ChallengeQuestData>();
    var questIndexList = TableUtils.Tables.ChallengeQuestInfo.GetQuestList(packIndex, chapter);

    foreach (var jChapterInfo in questIndexList) {
      if (Quests.ContainsKey((string)jChapterInfo["Index"])) {
        result.Add(Quests[jChapterInfo["Index"].Value]);
      }
    }

    return result;
  }

  /// <summary>
  /// A null or empty packIndex checks every pack; an unknown pack gives false.
  /// </summary>
  public bool IsEnableReward(string packIndex = "") {
    if (string.IsNullOrEmpty(packIndex)) {
      foreach (var data in QuestPacks.Values) {
        if (data.IsAnyRewardEnabled) {
          return true;
        }
      }

      return false;
    }

    if (QuestPacks.ContainsKey(packIndex)) {
      return QuestPacks[packIndex].IsAnyRewardEnabled;
    }

    return false;
  }

  /// <summary>
  /// For a known pack this is the negation of IsAllRewarded; an unknown pack gives false.
  /// </summary>
  public bool ExistAndEnableProgressOrReward(string packIndex) {
    if (QuestPacks.ContainsKey(packIndex)) {
      var packData = QuestPacks[packIndex];
      var lastChapter = TableUtils.Tables.ChallengeQuestChapterRewardInfo.GetLastChapter(packIndex);

      if (packData.CurrentChapter <= lastChapter) {
        return true;
      }
    }
    return false;
  }
  #endregion
}
