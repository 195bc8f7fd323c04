/*
 * Keeps the player's episode progress records in a reactive dictionary and answers questions about
 * clearing, playability and unlocking from it. The dictionary maps each episode index to an array
 * of records, one slot per difficulty type. SetEpisodes rebuilds the dictionary from a full JSON
 * array and keeps that array, so UpdateEpisodes can merge partial updates into it and rebuild. The
 * "proceeding" episode index and difficulty are read from account option strings, and are reset to
 * empty when they no longer name an unlocked episode or a known difficulty. ShowQuickMenuInfo
 * combines these checks with table requirements to open the episode panel, show a message, or show
 * an unlock popup.
 */
using CallbackDefs;
using SimpleJSON;
using System;
using System.Collections.Generic;

public static class EpisodeManager
{
    /// <summary>
    /// Each array has ConstVar.EpisodeDifficultyTypeCount slots, and slot (int)difficultyType holds
    /// that difficulty's record or null. The same dictionary instance is changed in place, so
    /// subscribers learn of changes only through the forced notify in SetEpisodes.
    /// </summary>
    public static readonly UniRx.ReactiveProperty<Dictionary<string, JSONNode[]>> Episodes = new UniRx.ReactiveProperty<Dictionary<string, JSONNode[]>>(new Dictionary<string, JSONNode[]>());

    /// <summary>
    /// Holds the array last given to SetEpisodes; UpdateEpisodes finds and appends records in it,
    /// so SetEpisodes must have run first.
    /// </summary>
    private static JSONArray _jEpisodes;

    #region EpisodeProceeding
    /// <summary>
    /// Cached copy of the account option "Option_EpisodeProceedingIndex", empty when unset or when
    /// that episode has no records.
    /// </summary>
    public static string EpisodeProceedingIndex { get; private set; }
    public static string EpisodeProceedingDifficulty { get; private set; }
    /// <summary>
    /// Falls back to Normal whenever the stored difficulty string is empty or unknown, while
    /// EpisodeProceedingDifficulty is then empty.
    /// </summary>
    public static MyEnum.EpisodeDifficultyType EpisodeProceedingDifficultyType { get; private set; }
    #endregion  // EpisodeProceeding

    #region Episodes
    /// <summary>
    /// Slots are nulled before the dictionary is cleared, so an array a caller still holds from
    /// GetEpisodeDatas no longer shows old records. Clearing alone does not notify subscribers.
    /// </summary>
    public static void ClearEpisodes()
    {
        // Deepscan
        foreach (var temp in Episodes.Value)
        {
            for (int i = 0; i < temp.Value.Length; ++i)
            {
                temp.Value[i] = null;
            }
        }

        Episodes.Value.Clear();
    }

    public static void SetEpisodes(JSONArray jEpisodes)
    {
        // Stored before the rebuild; when UpdateEpisodes passes _jEpisodes back in, this is the
        // same array and clearing the dictionary leaves it untouched.
        _jEpisodes = jEpisodes;

        // 이전 데이터를 날림.
        ClearEpisodes();

        // 접근 속도를 높이기위해 로컬캐쉬
        var episodes = EpisodeManager.Episodes.Value;

        // Records sharing an index go into one array; if two records share both index and
        // difficulty, the later one wins its slot.
        foreach (JSONNode jEpisode in jEpisodes)
        {
            // { index, difficulty }
            string index = jEpisode[Consts.Param.Index].Value;
            string difficulty = jEpisode[Consts.Param.Difficulty].Value;

            JSONNode[] difficultyInfos = null;
            if (episodes.ContainsKey(index))
            {
                difficultyInfos = episodes[index];
            }
            else
            {
                difficultyInfos = new JSONNode[ConstVar.EpisodeDifficultyTypeCount];
                episodes.Add(index, difficultyInfos);
            }

            // The difficulty string must be a key of EpisodeDifficultyTypes_ByString for the
            // record to be placed.
            MyEnum.EpisodeDifficultyType eType = ConstVar.EpisodeDifficultyTypes_ByString[difficulty];
            difficultyInfos[(int)eType] = jEpisode;
        }

        // Index is checked against the rebuilt dictionary first, and difficulty after it, because
        // the difficulty option key is built from EpisodeProceedingIndex.
        UpdateEpisodeProceedingIndex();
        UpdateEpisodeProceedingDifficulty();

        // The value is the same dictionary instance, so a plain assignment would not signal a
        // change; forcing the notify does.
        Episodes.SetValueAndForceNotify(episodes);
    }

    /// <summary>
    /// Merges by index and difficulty, then rebuilds everything. Example: stored [{1, Normal, step
    /// 2}] with update [{1, Normal, step 3}, {2, Normal, step 1}] updates the first record in
    /// place, appends the second, and the dictionary ends with keys 1 and 2.
    /// </summary>
    public static void UpdateEpisodes(JSONArray jEpisodes) // 특정 index 만 업데이트하고 싶을때 함수
    {
        for (int ni = 0; ni < jEpisodes.Count; ++ni)
        {
            JSONNode jEpisode = jEpisodes[ni];
            string index = jEpisode[Consts.Param.Index].Value;
            string difficulty = jEpisode[Consts.Param.Difficulty].Value;

            JSONNode jExisting = _jEpisodes.Find((episode) => episode[Consts.Param.Index].Value == index && episode[Consts.Param.Difficulty].Value == difficulty);
            if (jExisting == null)
            {
                _jEpisodes.Add(jEpisode);
            }
            else
            {
                jExisting.Update(jEpisode);
            }
        }

        SetEpisodes(_jEpisodes);
    }

    /// <summary>
    /// 특정 episodeindex 의 에피소드 데이터들을 획득
    /// </summary>
    /// <param name="episodeIndex"></param>
    /// <returns>return null if no data found</returns>
    public static JSONNode[] GetEpisodeDatas(string episodeIndex)
    {
        // 접근 속도를 높이기위해 로컬캐쉬
        var episodes = EpisodeManager.Episodes.Value;

        if (episodes.ContainsKey(episodeIndex))
        {
            // Returns the live cached array, so changing its slots changes what every other lookup
            // sees.
            return episodes[episodeIndex];
        }

        return null;
    }

    /// <summary>
    /// 특정 index, difficulty 의 에피소드 데이터를 획득
    /// </summary>
    /// <param name="index"></param>
    /// <param name="difficulty"></param>
    /// <returns>return null if no data found</returns>
    public static JSONNode GetEpisodeData(string index, string difficulty)
    {
        var episodeInfos = GetEpisodeDatas(index);

        if (episodeInfos != null)
        {
            var eType = ConstVar.EpisodeDifficultyTypes_ByString[difficulty];
            // Slot is null when the episode has records only for other difficulties, so the result
            // can be null even when the index exists.
            var episode = episodeInfos[(int)eType];

            return episode;
        }

        return null;
    }

    public static JSONNode GetEpisodeData(string index, MyEnum.EpisodeDifficultyType episodeDifficultyType)
    {
        return GetEpisodeData(index, ConstVar.EpisodeDifficultyTypes_AsString[(int)episodeDifficultyType]);
    }

    public static bool ContainEpisode(string index, string difficulty)
    {
        return GetEpisodeData(index, difficulty) != null;
    }

    public static bool IsEpisodeCleared(string episodeIndex, MyEnum.EpisodeDifficultyType episodeDifficultyType)
    {
        return IsEpisodeCleared(episodeIndex, ConstVar.EpisodeDifficultyTypes_AsString[(int)episodeDifficultyType]);
    }

    /// <summary>
    /// Cleared means the stored step has reached the number of PvE games listed in the difficulty
    /// table. Example: table lists 5 games; step 5 gives true, step 4 gives false.
    /// </summary>
    public static bool IsEpisodeCleared(string episodeIndex, string difficulty)
    {
        var targetEpiosdeInfo = GetEpisodeData(episodeIndex, difficulty);

        if (targetEpiosdeInfo != null)
        {
            int clearedStep = targetEpiosdeInfo[Consts.Param.Step].AsInt;

            JSONNode tableInfo = TableUtils.Tables.EpisodeDifficultyInfo.GetBy(episodeIndex, difficulty);
            JSONArray pveGameIndices = tableInfo[Consts.Param.PveGameIndices].AsArray;
            return clearedStep >= pveGameIndices.Count;
        }

        return false;
    }

    public static bool IsEpisodeStepCleared(string episodeIndex, MyEnum.EpisodeDifficultyType difficulty, int step)
    {
        return IsEpisodeStepCleared(episodeIndex, ConstVar.EpisodeDifficultyTypes_AsString[(int)difficulty], step);
    }

    public static bool IsEpisodeStepCleared(string episodeIndex, string difficulty, int step)
    {
        var targetEpisodeInfo = GetEpisodeData(episodeIndex, difficulty);

        if (targetEpisodeInfo != null)
        {
            // A step counts as cleared when it is at most the stored step, so step 0 or below is
            // cleared whenever a record exists.
            return step <= targetEpisodeInfo[Consts.Param.Step].AsInt ? true : false;
        }

        return false;
    }

    /// <summary>
    /// Elite needs Normal fully cleared; Elite step 1 needs only that, and later Elite steps also
    /// need the previous Elite step. Other difficulties open step 1 freely and need the previous
    /// step for the rest. Example: Normal step 3 is playable when the stored Normal step is at
    /// least 2.
    /// </summary>
    public static bool IsEpisodeStepPlayable(string episodeIndex, string difficulty, int step)
    {
        if (difficulty == ConstVar.EpisodeDifficultyTypes_AsString[(int)MyEnum.EpisodeDifficultyType.Elite])
        {
            if (step <= 1)
            {
                return IsEpisodeCleared(episodeIndex, MyEnum.EpisodeDifficultyType.Normal);
            }
            else
            {
                if (false == IsEpisodeCleared(episodeIndex, MyEnum.EpisodeDifficultyType.Normal))
                {
                    return false;
                }

                return IsEpisodeStepCleared(episodeIndex, difficulty, step - 1);
            }
        }
        else
        {
            if (step <= 1)
            {
                return true;
            }
            else 
            {
                return IsEpisodeStepCleared(episodeIndex, difficulty, step - 1);
            }
        }
    }

    /// <summary>
    /// Any record of any difficulty counts as unlocked.
    /// </summary>
    public static bool IsEpisodeUnlocked(string episodeIndex)
    {
        return GetEpisodeDatas(episodeIndex) != null;
    }
    #endregion  // Episodes

    #region Proceeding
    public static void UpdateEpisodeProceedingIndex()
    {
        EpisodeProceedingIndex = MonoBehaviourSingleton<MyAccountInfo>.Instance.GetString("Option_EpisodeProceedingIndex", string.Empty);
        // Clears the stored option as well, so a stale index does not come back on the next read.
        if (false == string.IsNullOrEmpty(EpisodeProceedingIndex) &&
            false == IsEpisodeUnlocked(EpisodeProceedingIndex))
        {
            EpisodeProceedingIndex = string.Empty;
            MonoBehaviourSingleton<MyAccountInfo>.Instance.SetString("Option_EpisodeProceedingIndex", string.Empty);
        }
    }

    /// <summary>
    /// Index is refreshed before difficulty because the difficulty key depends on the new index.
    /// </summary>
    public static void SetEpisodeProceedingIndex(string episodeIndex)
    {
        MonoBehaviourSingleton<MyAccountInfo>.Instance.SetString("Option_EpisodeProceedingIndex", episodeIndex);
        UpdateEpisodeProceedingIndex();
        UpdateEpisodeProceedingDifficulty();
    }

    public static bool ExistProceedingEpisode()
    {
        // Refreshed here because the dictionary may have changed since the last check.
        UpdateEpisodeProceedingIndex();  // EpisodeProceeding 정보를 최신화 한뒤
        return false == string.IsNullOrEmpty(EpisodeProceedingIndex);
    }

    public static bool IsProceedingEpisode(string episodeIndex)
    {
        return EpisodeProceedingIndex == episodeIndex;
    }

    public static void UpdateEpisodeProceedingDifficulty()
    {
        // The difficulty is stored per episode; with an empty proceeding index the key ends in the
        // underscore.
        EpisodeProceedingDifficulty = MonoBehaviourSingleton<MyAccountInfo>.Instance.GetString(string.Format("Option_EpisodeProceedingDifficulty_{0}", EpisodeProceedingIndex), string.Empty);
        if (ConstVar.EpisodeDifficultyTypes_ByString.ContainsKey(EpisodeProceedingDifficulty))
        {
            EpisodeProceedingDifficultyType = ConstVar.EpisodeDifficultyTypes_ByString[EpisodeProceedingDifficulty];
        }
        else
        {
            // Unknown or empty value resets the cache and erases the stored option, so
            // IsProceedingDifficulty then matches only an empty string.
            EpisodeProceedingDifficulty = string.Empty;
            EpisodeProceedingDifficultyType = MyEnum.EpisodeDifficultyType.Normal;
            MonoBehaviourSingleton<MyAccountInfo>.Instance.SetString(string.Format("Option_EpisodeProceedingDifficulty_{0}", EpisodeProceedingIndex), string.Empty);
        }
    }

    /// <summary>
    /// Writes under episodeIndex, but the refresh reads the key of EpisodeProceedingIndex, so the
    /// cached values change only when those two match.
    /// </summary>
    public static void SetEpisodeProceedingDifficulty(string episodeIndex, MyEnum.EpisodeDifficultyType campaignDifficulty)
    {
        MonoBehaviourSingleton<MyAccountInfo>.Instance.SetString("Option_EpisodeProceedingDifficulty_" + episodeIndex, ConstVar.EpisodeDifficultyTypes_AsString[(int)campaignDifficulty]);
        UpdateEpisodeProceedingDifficulty();
    }

    public static bool IsProceedingDifficulty(string episodeDifficulty)
    {
        return EpisodeProceedingDifficulty == episodeDifficulty;
    }

    /// <summary>
    /// Every non-Normal difficulty opens once Normal is fully cleared.
    /// </summary>
    public static bool IsEpisodeDifficultyUnlocked(string episodeIndex, MyEnum.EpisodeDifficultyType episodeDifficultyType)
    {
        if (episodeDifficultyType == MyEnum.EpisodeDifficultyType.Normal)
        {
            return true;
        }

        return IsEpisodeCleared(episodeIndex, MyEnum.EpisodeDifficultyType.Normal);
    }

    public static int GetStep(string episodeIndex, MyEnum.EpisodeDifficultyType episodeDifficultyType)
    {
        JSONNode userEpisodeInfo = GetEpisodeData(episodeIndex, episodeDifficultyType);
        // Missing record counts as step 0.
        int userStep = userEpisodeInfo != null ? userEpisodeInfo[Consts.Param.Step].AsInt : 0;
        return userStep;
    }
    #endregion  // Proceeding

    #region Unlock
    public static bool IsUnlockableEpisodeByCampaign(string episodeIndex)
    {
        var episodeInfo = TableUtils.Tables.EpisodeInfo.Get(episodeIndex);

        JSONNode requireCampaignClearJsonNode = episodeInfo["RequireCampaignClear"];
        bool bEmpty = requireCampaignClearJsonNode.IsEmpty();
        // An empty requirement means no campaign condition, so the episode passes.
        bool bRequireClear = bEmpty;
        if (!bEmpty)
        {
            string diffcultyType = requireCampaignClearJsonNode["Difficulty"].Value;
            int act = requireCampaignClearJsonNode["Act"].AsInt;
            int step = requireCampaignClearJsonNode["Step"].AsInt;

            // When campaign progress is not loaded, a non-empty requirement stays false. The
            // campaign id is the difficulty string followed by "Campaign".
            if (MonoBehaviourSingleton<MyAccountInfo>.Instance.CampaignProgress.Value != null)
            {
                bRequireClear = MonoBehaviourSingleton<MyAccountInfo>.Instance.IsCampaignGameCleared(diffcultyType + "Campaign", act, step);
            }
        }

        return bRequireClear;
    }
    
    public static bool IsUnlockableEpisodeByEpisode(string episodeIndex)
    {
        var episodeInfo = TableUtils.Tables.EpisodeInfo.Get(episodeIndex);
        JSONNode requireEpisodeClearJsonNode = episodeInfo["RequireEpisodeClear"];
        bool bEmpty = requireEpisodeClearJsonNode.IsEmpty();
        // As with the campaign check, an empty requirement passes; otherwise the named episode's
        // step must be cleared under the named difficulty.
        bool bRequireClear = bEmpty;
        if (!bEmpty)
        {
            string requireEpisodeIndex = requireEpisodeClearJsonNode["Index"].Value;
            string diffcultyType = requireEpisodeClearJsonNode["Difficulty"].Value;
            int step = requireEpisodeClearJsonNode["Step"].AsInt;

            if (IsEpisodeStepCleared(requireEpisodeIndex, diffcultyType, step))
            {
                bRequireClear = true;
            }
        }

        return bRequireClear;
    }

    public static bool IsExistUnlockableEpisode()
    {
        bool bExist = false;

        var jEpisodeInfo = TableUtils.Tables.EpisodeInfo.GetTable();
        // Stops at the first table episode that meets both requirements but has no records yet.
        foreach (string key in jEpisodeInfo.Keys)
        {
            var jEpisode = jEpisodeInfo[key];
            string index = jEpisode[Consts.Param.Index];
            bExist = IsUnlockableEpisodeByCampaign(index) && IsUnlockableEpisodeByEpisode(index) && !IsEpisodeUnlocked(index);

            if (bExist)
            {
                return true;
            }
        }

        return false;
    }
    #endregion  // Episodes

    #region Show Info
    public static void ShowQuickMenuInfo(string episodeIndex, string difficulty, int step)
    {
        // Opens the episode panel when the step is playable. Otherwise it shows a message whose
        // action still opens the panel.
        var button1Callback = new Action(
            () =>
            {
                if (IsEpisodeStepPlayable(episodeIndex, difficulty, step))
                {
                    MonoBehaviourSingleton<PanelLayerManager>.Instance.ShowPanel(MyEnum.PanelType.Episode, () =>
                    {
                        // Step 0 only opens the panel; any other step sets the last game data for
                        // that difficulty and step, with the retry flag set.
                        if (step != 0)
                        {
                            JSONClass jEpisodeInfo = new JSONClass();
                            jEpisodeInfo[Consts.Param.Difficulty] = difficulty;
                            jEpisodeInfo[Consts.Param.Step].AsInt = step;

                            LoadScene.SetLastSceneData(LoadScene.LAST_SCENE.NONE);
                            LoadScene.SetLastGameData(MyEnum.GAME_MODE.Episode, jEpisodeInfo);
                            LoadScene._lastGameData._bRetry = true;
                        }

                        MonoBehaviourSingleton<EpisodePanel>.Instance.Init(episodeIndex, difficulty);
                    });
                }
                else
                {
                    // 클릭한 스탭을 진행할수 없는 상태
                    MonoBehaviourSingleton<DialogManager>.Instance.CreateMessageWithAction("QuickMenuEpisode_CannotPlayStep",
                                                                                            () =>
                                                                                            {
                                                                                                // 하지만 진입해서 보여는 줌.
                                                                                                MonoBehaviourSingleton<PanelLayerManager>.Instance.ShowPanel(MyEnum.PanelType.Episode, () =>
                                                                                                {
                                                                                                    // Falls back to Normal when even step 1 of the
                                                                                                    // requested difficulty cannot be played.
                                                                                                    if (IsEpisodeStepPlayable(episodeIndex, difficulty, 1))
                                                                                                    {
                                                                                                        MonoBehaviourSingleton<EpisodePanel>.Instance.Init(episodeIndex, difficulty);
                                                                                                    }
                                                                                                    else
                                                                                                    {
                                                                                                        MonoBehaviourSingleton<EpisodePanel>.Instance.Init(episodeIndex, MyEnum.EpisodeDifficultyType.Normal.ToString());
                                                                                                    }
                                                                                                });
                                                                                            });
                }
            });

        // Opens the episode select panel; used as the action of the cannot-play-episode message.
        var button2Callback = new Action(
            () =>
            {
                MonoBehaviourSingleton<PanelLayerManager>.Instance.ShowPanel(MyEnum.PanelType.EpisodeSelect);
            });

        
        bool bEpisodeUnlocked = IsEpisodeUnlocked(episodeIndex);
        bool bCampaignUnlocked = IsUnlockableEpisodeByCampaign(episodeIndex);
        bool bEpisodeUnlocked_ = IsUnlockableEpisodeByEpisode(episodeIndex);

        // True only when both the campaign and the episode requirements are met.
        bool bExcceptionEpisode = bCampaignUnlocked && bEpisodeUnlocked_ == true;

        // Order matters: an episode with records goes straight to button1Callback; one failing a
        // requirement gets the message; one meeting both but not yet unlocked gets the confirm
        // popup, which receives the index and button1Callback.
        if (bEpisodeUnlocked)
        {
            button1Callback();
        }
        else if (!bExcceptionEpisode)
        {
            MonoBehaviourSingleton<DialogManager>.Instance.CreateMessageWithAction("QuickMenuEpisode_CannotPlayEpisodeIndex", button2Callback);
        }
        else
        {
            MonoBehaviourSingleton<DialogManager>.Instance.CreatePopup("EpisodeUnlockConfirmPopup", "{Episode_EpisodeUnlockConfirmPopupTitle}", new object[] { episodeIndex, button1Callback });
        }
    }
    #endregion  // Show Info
}
