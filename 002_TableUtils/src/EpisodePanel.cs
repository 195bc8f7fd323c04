/*
 * Shows one episode at one difficulty: its name, map image, suited heroes, point-reward status, a
 * list of its stages and a background-play status panel. Init is the entry point. It settles the
 * difficulty, reads the progress step and rebuilds the UI through UpdateUI and UpdateGameList. It
 * then replays a retry or next-stage request left by the last episode game, scrolls the list, and
 * stores the episode and difficulty as the proceeding ones in EpisodeManager. OnFocus keeps
 * bShowCurrentPanel in step with the panel layers, and that flag together with the account's
 * background-play data decides whether the background-play panel shows.
 */
using CallbackDefs;
using SimpleJSON;
using System;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

public class EpisodePanel : MonoBehaviourSingleton<EpisodePanel>
{
    public Image EpisodeMapImage;
    public CustomText EpisodeNameText;
    public ExtendButton ChangeEpisodeButton;
    public GameObject ChangeEpisodeButtonEffect;
    public GameObject ExistOpenableEpisodeContainer;    // 신규 개방가능 에피소드 존재를 알려주는 텍스트

    public CustomLayoutManager EpisodeSpecializedHeroIconCustomLayout;
    public CustomLayoutManager GameListCustomLayout;
    public EpisodeSpecializedHero EpisodeSpecializedHero;
    public EpisodeRewardsStatus EpisodeRewardsStatus;
    public SelectList EpisodeDifficulty_SelectList;
    public PrefabAttacher BackgroundPlayStatePanelAttacher;

    /// 현재 패널이 보이고 있는지 여부
    public ReactiveProperty<bool> bShowCurrentPanel = new ReactiveProperty<bool>(false);

    string _episodeIndex;
    public string EpisodeIndex { get { return _episodeIndex; } set { _episodeIndex = value; } }

    MyEnum.EpisodeDifficultyType _episodeDifficulty;

    /// <summary>
    /// Progress step from EpisodeManager, or the step saved by the last game when one is pending;
    /// it sets which stage rows are restricted and how far the list scrolls.
    /// </summary>
    int _step;  // Current proceeding step.

    protected override void Awake()
    {
        base.Awake();

        // Marks each difficulty entry as usable; whether a locked difficulty may be picked is
        // decided later in CanChangeDifficulty.
        for (int i = 0; i < EpisodeDifficulty_SelectList.ListItemData_.Length; ++i)
        {
            EpisodeDifficulty_SelectList.SetUse(i, true);
        }

        // Opens the episode-select panel, and the callback given to ShowPanel hides this panel's
        // game object; the subscription ends when this object is destroyed.
        ChangeEpisodeButton.OnClickAsObservable().TakeUntilDestroy(this).Subscribe(_ =>
        {
            MonoBehaviourSingleton<PanelLayerManager>.Instance.ShowPanel(MyEnum.PanelType.EpisodeSelect, () =>
            {
                MonoBehaviourSingleton<PanelLayerManager>.Instance.HideTopOrAllSpecificPanels(MonoBehaviourSingleton<EpisodePanel>.Instance.gameObject);
            });
        }).AddTo(this);

        // Starts hidden; only UpdateBackGroundPlayPanel turns it on.
        BackgroundPlayStatePanelAttacher.SetActive(false);
    }

    void OnEnable()
    {
        // Both subscriptions end on disable and are made again on each enable; bShowCurrentPanel
        // is a ReactiveProperty, so subscribing runs UpdateBackGroundPlayPanel at once with the
        // current value.
        MonoBehaviourSingleton<MyAccountInfo>.Instance.EpisodeBackgroundPlay.TakeUntilDisable(this).Subscribe(_ =>
        {
            UpdateBackGroundPlayPanel();
        });

        bShowCurrentPanel.TakeUntilDisable(this).Subscribe(_ =>
        {
            UpdateBackGroundPlayPanel();
        });

        // Added on enable and removed in OnDisable, so a disabled panel gets no focus events and
        // the handler is never registered twice.
        PanelLayerManager.FocusHandler += OnFocus;
    }

    void OnDisable()
    {
        PanelLayerManager.FocusHandler -= OnFocus;
    }

    /// <summary>
    /// Another panel taking focus clears the flag only when it is full screen, so a popup over this
    /// panel leaves it counted as shown; forced notify reruns subscribers even when the value is
    /// unchanged.
    /// </summary>
    void OnFocus(GameObject currentPanel, bool hidingAllPanels)
    {
        if (currentPanel != gameObject)
        {
            PanelSettingInfo currentPanelSettingInfo = MonoBehaviourSingleton<PanelLayerManager>.Instance.GetCurrentPanelSettingInfo();
            if (currentPanelSettingInfo.IsCurrentPanelFullScreen)
            {
                bShowCurrentPanel.SetValueAndForceNotify(false);
            }
        }
        else
        {
            bShowCurrentPanel.SetValueAndForceNotify(true);
        }
    }

    public void Init(string episodeIndex, string episodeDifficulty = "")
    {
        _episodeIndex = episodeIndex;

        // Update episode difficulty
        if (episodeIndex == EpisodeManager.EpisodeProceedingIndex)
        {
            if (string.IsNullOrEmpty(episodeDifficulty))
            {
                _episodeDifficulty = EpisodeManager.EpisodeProceedingDifficultyType;
            }
            else
            {
                if (ConstVar.EpisodeDifficultyTypes_ByString.ContainsKey(episodeDifficulty))
                {
                    _episodeDifficulty = ConstVar.EpisodeDifficultyTypes_ByString[episodeDifficulty];
                }
                else
                {
                    _episodeDifficulty = MyEnum.EpisodeDifficultyType.Normal;
                }
            }
        }
        else
        {
            _episodeDifficulty = MyEnum.EpisodeDifficultyType.Normal;
        }

        _step = EpisodeManager.GetStep(episodeIndex, _episodeDifficulty);

        // The list index is the difficulty's integer value, so list order must match the enum
        // order.
        EpisodeDifficulty_SelectList.SelectUiOnly((int)_episodeDifficulty);

        UpdateUI();

        LoadScene.LastGameData lastGameData = new LoadScene.LastGameData();
        // The saved data is cleared as it is read, so returning from a game replays its request
        // once; this runs after UpdateUI so the stage rows already exist, and the saved step
        // replaces _step for the scroll below.
        if (LoadScene.GetAndClearLastGameData(MyEnum.GAME_MODE.Episode, ref lastGameData))
        {
            var lastGameMode = lastGameData._gameMode;
            var lastGameInfo = lastGameData._gameInfo;

            string difficulty = lastGameInfo[Consts.Param.Difficulty].Value;
            _step = lastGameInfo[Consts.Param.Step].AsInt;

            if (lastGameData._bRetry)
            {
                SelectGameListItem(_step);
            }
            else if (lastGameData._bNext)
            {
                SelectGameListItem(_step + 1);
            }
        }

        // Scrolls by whole rows using the first row's height plus spacing: _step 0 or 1 gives
        // offset 0, _step 4 gives 3 × (height + spacing). At least one stage row must exist.
        int idx = Math.Max(_step, 1) - 1;
        var firstItem = GameListCustomLayout.GetUsingItemByIndex<GameListItem>(0);
        var firstItemDistance = firstItem.GetComponent<RectTransform>().GetHeight();
        var layoutSpacing = GameListCustomLayout.GetComponent<VerticalLayoutGroup>().spacing;
        GameListCustomLayout.transform.localPosition = GameListCustomLayout.transform.localPosition.SetY((firstItemDistance + layoutSpacing) * idx);

        MonoBehaviourSingleton<GuideManager>.Instance.CheckAndStartMainGuide("EpisodePanelInited");

        MonoBehaviourSingleton<LoadingScreenHolder>.Instance.Hide();

        // Stored last so the next opening of this episode defaults to what is shown now.
        EpisodeManager.SetEpisodeProceedingIndex(_episodeIndex);
        EpisodeManager.SetEpisodeProceedingDifficulty(_episodeIndex, _episodeDifficulty);
    }

    /// <summary>
    /// Name comes from the episode row, while map image, suited heroes, stage list and rewards come
    /// from the row for this difficulty.
    /// </summary>
    void UpdateUI()
    {
        JSONNode tableInfo = TableUtils.Tables.EpisodeInfo.Get(_episodeIndex);
        JSONNode beInfo = TableUtils.Tables.EpisodeDifficultyInfo.GetBy(_episodeIndex, _episodeDifficulty);

        EpisodeNameText.text = tableInfo[Consts.Param.Name].Value;

        string mapImage = beInfo[Consts.Param.MapImage].Value;

        string episodeImagePath = ResourceManager.GetEpisodeImagePath(mapImage);

        MonoBehaviourSingleton<ResourceManager>.Instance.LoadSprite(
            episodeImagePath,
            EpisodeMapImage,
            MyEnum.RESOURCE_GROUP.USE_INSTANT);

        EpisodeSpecializedHero.SetData(beInfo[Consts.Param.FitHeroIndices].AsArray);
        UpdateGameList();

        EpisodeRewardsStatus.SetData(_episodeIndex, _episodeDifficulty);
        
        // The button effect and the notice text are shown or hidden together.
        bool isExistUnlockableEpisode = EpisodeManager.IsExistUnlockableEpisode();
        ChangeEpisodeButtonEffect.SetActive(isExistUnlockableEpisode);
        ExistOpenableEpisodeContainer.SetActive(isExistUnlockableEpisode);
    }

    void UpdateGameList()
    {
        JSONNode tableInfo = TableUtils.Tables.EpisodeDifficultyInfo.GetBy(_episodeIndex, _episodeDifficulty);
        JSONArray pveGameIndices = tableInfo[Consts.Param.PveGameIndices].AsArray;

        // Earlier rows are released first so a difficulty change does not leave stale rows.
        GameListCustomLayout.ReleaseAll();

        // Example with _step 2: steps 1 and 2 are unrestricted, step 3 is restricted but not out,
        // steps 4 and up are both restricted and out.
        int userCampaignStep = _step + 1;
        for (int i = 0; i < pveGameIndices.Count; ++i)
        {
            string gameIndex = pveGameIndices[i].Value;
            int step = i + 1;
            bool bStepRestrict = step >= userCampaignStep;
            bool bStepOut = step > userCampaignStep;
            
            var item = GameListCustomLayout.Get<GameListItem>(true);
            item.InitEpisode(_episodeIndex, _episodeDifficulty, step, gameIndex, bStepRestrict, bStepOut);
        }
    }

    #region EPISODEDIFFICULTY
    /// <summary>
    /// step is 1-based and must match an existing row; the container is moved by the negated row
    /// position so the chosen row comes into view.
    /// </summary>
    public void SelectGameListItem(int step)
    {
        var gameListItem = GameListCustomLayout.GetUsingItemByIndex<GameListItem>(step - 1);

        gameListItem.OnClickStart();

        GameListCustomLayout.ItemContainer.transform.localPosition = GameListCustomLayout.ItemContainer.transform.localPosition.SetY(gameListItem.transform.localPosition.y * -1f);
    }

    /// <summary>
    /// objects[0] is the requested difficulty and objects[1] the select list's callback info; the
    /// selection proceeds only if that difficulty is unlocked and OnYes is set. A locked Elite
    /// shows a message naming Normal, while other locked types are refused silently.
    /// </summary>
    void CanChangeDifficulty(object[] objects)
    {
        MyEnum.EpisodeDifficultyType difficultyType = (MyEnum.EpisodeDifficultyType)objects[0];
        SelectList.CanSelectCallbackInfo canSelectCallbackInfo = (SelectList.CanSelectCallbackInfo)objects[1];

        if (EpisodeManager.IsEpisodeDifficultyUnlocked(_episodeIndex, difficultyType) && canSelectCallbackInfo.OnYes != null)
        {
            canSelectCallbackInfo.OnYes();
        }
        else
        {
            if (difficultyType == MyEnum.EpisodeDifficultyType.Elite)
            {
                MonoBehaviourSingleton<DialogManager>.Instance.CreateMessage("Episode_CantChangeEpisodeDifficultyMessage", Util.FormatTranslationString(ConstVar.EpisodeDifficultyTypeNames_ByEpisodeDifficultyType[MyEnum.EpisodeDifficultyType.Normal]));
            }
        }
    }

    /// <summary>
    /// Proceeding index and difficulty are stored before Init, and Init is called without a
    /// difficulty string, so it takes the proceeding difficulty stored just above.
    /// </summary>
    void OnChangeDifficulty(int nIndex)
    {
        MyEnum.EpisodeDifficultyType episodeDifficulty = (MyEnum.EpisodeDifficultyType)nIndex;

        bool bUnlocked = EpisodeManager.IsEpisodeDifficultyUnlocked(_episodeIndex, episodeDifficulty);
        if (bUnlocked)
        {
            EpisodeManager.SetEpisodeProceedingIndex(_episodeIndex);
            EpisodeManager.SetEpisodeProceedingDifficulty(_episodeIndex, episodeDifficulty);
            Init(_episodeIndex);
        }
    }
    #endregion  // EPISODEDIFFICULTY

    /// <summary>
    /// Hidden first, then shown only while this panel is visible and the account data has Started
    /// set true; null data or a missing key leaves it hidden.
    /// </summary>
    void UpdateBackGroundPlayPanel()
    {
        JSONNode episodeBackgroundPlay = MonoBehaviourSingleton<MyAccountInfo>.Instance.EpisodeBackgroundPlay.Value;
        BackgroundPlayStatePanelAttacher.SetActive(false);

        if (bShowCurrentPanel.Value &&
            episodeBackgroundPlay != null &&
            episodeBackgroundPlay.ContainsKey(Consts.Param.Started) &&
            episodeBackgroundPlay[Consts.Param.Started].AsBool)
        {
            BackgroundPlayStatePanelAttacher.Get<BackgroundPlayStatePanel>().Init(MyEnum.GAME_MODE.Episode);
            BackgroundPlayStatePanelAttacher.SetActive(true);
        }
    }
}
