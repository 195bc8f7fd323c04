/*
 * Lets the player pick how many times to auto-run a campaign or episode stage, compares the
 * selected heroes' total combat power with the stage's enemy, and sends either a background-play
 * start request or a clear-ticket request to the server. ApplyData unpacks the caller's data array
 * and records each hero's level and experience before the run. OnEnable wires the stamina stream,
 * the slider and both buttons, which all lead into UpdateUI or UpdateTotalTimeAndCount. UpdateUI
 * computes _AbleMaxCount, _SecondsPerPlay and _bEnableStart, which the slider handler and both
 * click handlers then read.
 */
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;
using UniRx;
using System;
using System.Linq;

public class BackgroundPlayStartPopup : PopupBase {

	public GameObject PrefabContainer;

    public TileList TileList;
	
	public HeroIcon EnemyHeroIcon;
    public CustomText EnemyCombatPowerText;
    public CombatPowerContainer MyHeroesCombatPowerContainer;
    public CustomText DifficultyText;

    public CustomSlider CountSlider;
    public CustomText TargetPlayCount;
    public CustomText NeedStaminaAndCurrentStaminaText;
    public CustomText StaminaPerPlayText;
    public CustomText SecondsPerPlayText;
    public CustomText TotalDurationTimeText;

    public CampaignClearTicketInfo CampaignClearTicketInfo;
    public ExtendButton ClearTicketButton;
    public ExtendButton StartButton;

    public HelpPopupTrigger HelpPopupTrigger;

    private MyEnum.GAME_MODE	_GameMode;
	private string 				_StageName;
    private string              _PVEGameIndex;
    private JSONNode            _jGameInfo;
    private JSONArray           _jSelectedHeroes;
    private JSONNode            _jPrevHeroes;
	private int 				_SecondsPerPlay;
    private int                 _AbleMaxCount;
    private bool                _bEnableStart;

    private LoadScene.LastSceneData _lastSceneData;

    private bool bShowNotEnoughStamina; // Show Not Enoght Stamina 메시지 창 여러개 뜨는 문제에 대한 수정

    /// <summary>
    /// Default cap on plays per request, replaced from the user config table when the mode is
    /// Campaign or Episode and kept for any other mode.
    /// </summary>
    private int MaxPlayCount = 250;

    void Awake() {
		PrefabContainer.SetActive(false);
	}

	/// <summary>
	/// The caller's data array is positional: mode, stage index, stage name, game info node,
	/// selected heroes array, then the scene to return to.
	/// </summary>
	protected override void ApplyData() {
		base.ApplyData();
		
		_GameMode			= (MyEnum.GAME_MODE)_data[0];
        _PVEGameIndex       = (string)_data[1];
        _StageName          = (string)_data[2];
        _jGameInfo          = (JSONNode)_data[3];
        _jSelectedHeroes    = (JSONArray)_data[4];
        _lastSceneData      = (LoadScene.LastSceneData)_data[5];
        // Keyed by HeroId, each entry holds Level and Exp as they were before the run; it goes to
        // BackgroundPlayCompletePopup along with the result.
        _jPrevHeroes        = new JSONClass();

        foreach (JSONNode jHero in _jSelectedHeroes) {
            var heroData = MyAccountInfo.Instance.GetHeroData(jHero["Id"].Value);
            var jHeroData = new JSONClass();
            jHeroData["Level"] = heroData.Level.Value;
            jHeroData["Exp"] = heroData.Exp.Value;
            _jPrevHeroes[heroData.HeroId] = jHeroData;
        }

        if (_GameMode == MyEnum.GAME_MODE.Campaign) {
            MaxPlayCount = TableUtils.Tables.UserConfigInfo.GetInt("CampaignBackgroundPlayGameMaxCount");
            HelpPopupTrigger.HelpIndex = "PVE_BackgroundPlay2";
        }
        else if (_GameMode == MyEnum.GAME_MODE.Episode) {
            MaxPlayCount = TableUtils.Tables.UserConfigInfo.GetInt("EpisodeBackgroundPlayGameMaxCount");
            HelpPopupTrigger.HelpIndex = "PVE_EpisodeBackgroundPlay2";
        }
    }

	void OnEnable () {
        // Any stamina change re-runs UpdateUI, which recomputes the affordable count and resets
        // the slider to it.
        MyAccountInfo.Instance.Stamina.TakeUntilDisable(this).Subscribe(_ => { UpdateUI(); });

        ClearTicketButton.OnClickAsObservable().TakeUntilDisable(this).Subscribe(_ => { OnClickClearTicket(); }).AddTo(this);
        StartButton.OnClickAsObservable().TakeUntilDisable(this).Subscribe(_ => { OnClickStart(); }).AddTo(this);

        // Count Slider
        CountSlider.OnValueChangedAsObservable().TakeUntilDisable(this).Subscribe(value => {
            // A value above the affordable count snaps the slider back. bShowNotEnoughStamina
            // stays set until the dialog's cancel action clears it, so further drags while the
            // dialog is open do not open another one.
            if (value > _AbleMaxCount) {
                CountSlider.Value = _AbleMaxCount;

                if (bShowNotEnoughStamina) {
                    return;
                }

                bShowNotEnoughStamina = true;

                Action onOk = delegate () {
                    // 스테미나 상점으로 이동
                    MonoBehaviourSingleton<DialogManager>.Instance.DestroyAllPopupWindow();
                    NormalShopPanel.OpenShopTab("StaminaGold");
                };

                Action onCancel = delegate () {
                    bShowNotEnoughStamina = false;
                };

                MonoBehaviourSingleton<DialogManager>.Instance.CreateMessageWithAction("NotEnoughStamina", onOk, onCancel);
            }
			else {
                // Only values the player can afford refresh the count, time and stamina labels.
                UpdateTotalTimeAndCount((int)value);
            }
        }).AddTo(this);

		UpdateUI();
	}

    private void UpdateUI() {
		// _isApplyDataComplete is false until the base class has applied the popup data, and every
		// field read below comes from that data.
		if (_isApplyDataComplete == false) {
			return;
		}

        // 내 전투력
        int i = 0;
        int power = 0;

        int enemyCombatPower                = TableUtils.Tables.PveGameInfo.GetFinalCombatPower(_PVEGameIndex);
        string enemyHeroIndex               = TableUtils.Tables.PveGameInfo.GetRepresentativeEnemyHeroIndex(_PVEGameIndex);
        int enemySkillLevel                 = TableUtils.Tables.PveGameInfo.Get(_PVEGameIndex, "EnemySkillLevel").AsInt;
        int activeSkillCount                = TableUtils.Tables.HeroInfo.GetActiveSkillCount(enemyHeroIndex);
        // One level per active skill of the representative enemy hero, each set to the stage's
        // EnemySkillLevel; for example, level 3 with two active skills gives {3, 3}.
        int[] enemyActiveSkillLevels        = Enumerable.Repeat(enemySkillLevel, activeSkillCount).ToArray();

        // Tiles are fetched by index i, giving one tile per selected hero, while power sums their
        // CombatPower values.
        TileList.Clear();

        foreach (JSONNode jHeroInfo in _jSelectedHeroes) {
            var heroData = MyAccountInfo.Instance.GetHeroData(jHeroInfo["Id"].Value);
            power += heroData.CombatPower.Value;

            HeroIconAndCombatPower com = TileList.GetItem<HeroIconAndCombatPower>(i);
            com.Init(heroData);

            ++i;
        }

        TileList.UpdateLayout();

        // 적 캐릭터 전투력
        EnemyHeroIcon.Init(enemyHeroIndex, string.Empty, string.Empty,
            JSONManager.GetSJObject("PveGameInfo")[_PVEGameIndex]["EnemyEvolveGrade"].AsInt,
            0,
            JSONManager.GetSJObject("PveGameInfo")[_PVEGameIndex]["EnemyPromotionGrade"].AsInt,
            JSONManager.GetSJObject("PveGameInfo")[_PVEGameIndex]["EnemyHeroLevel"].AsInt,
            false, null, enemyActiveSkillLevels, null, null, MyEnum.HEROICON_TYPE.ONLY_ILE, true, true);
        EnemyCombatPowerText.SetText(enemyCombatPower.ToString());
        
        // 전투력 비교
        MyEnum.CombatPowerCompareResult combatCompareResult = MyHeroesCombatPowerContainer.Init(_GameMode, power, enemyCombatPower);
        // A Disable result leaves the difficulty label blank. Any other result becomes a
        // localization key such as "{GameReady_" plus the enum name plus "}", coloured like the
        // container's combat power text.
        if (combatCompareResult == MyEnum.CombatPowerCompareResult.Disable) {
            DifficultyText.SetText(string.Empty);
        }
        else {
            DifficultyText.SetText("{GameReady_" + combatCompareResult.ToString() + "}");
            DifficultyText.color = MyHeroesCombatPowerContainer.CombatPower.color;
        }
            
        // 스태미나
		int myStamina = MyAccountInfo.Instance.Stamina.Value;
		int staminaPerPlay = TableUtils.Tables.PveGameInfo.Get(_PVEGameIndex, "StaminaCost").AsInt;
        // Integer division rounds down, so 95 stamina at a cost of 10 gives 9 plays, and the
        // result is then capped at MaxPlayCount.
        _AbleMaxCount = myStamina / staminaPerPlay;
        if (_AbleMaxCount > MaxPlayCount) _AbleMaxCount = MaxPlayCount;

		// The slider range runs to MaxPlayCount, not to the affordable count, so the value handler
		// above is what holds the player at _AbleMaxCount.
		CountSlider.Init(0f, MaxPlayCount, _AbleMaxCount);

        StaminaPerPlayText.SetText(staminaPerPlay.ToString());

		// Seconds per play are looked up from our total power and the enemy's power.
		_SecondsPerPlay = TableUtils.Tables.ReservedGameTimeInfo.GetSecondsPerPlay(power, enemyCombatPower);

		UpdateTotalTimeAndCount(_AbleMaxCount);

        _bEnableStart = false;
        // With a Disable comparison, starting is allowed only if power divided by enemy power is
        // at least 1 minus the config reference value. For example, with a reference of 0.2, power
        // 8000 and enemy 10000, the ratio 0.8 meets 0.8 and starting is enabled. A zero in any of
        // the three leaves it disabled. Every other result except Disadvantage enables starting.
        if (combatCompareResult == MyEnum.CombatPowerCompareResult.Disable) {
            double gameEnableCombatPowerAdvantage       = TableUtils.Tables.GameConfigInfo.GetDouble("CampaignCombatPowerAdvantageReferenceValue");
     
            if (power != 0 && enemyCombatPower != 0 && gameEnableCombatPowerAdvantage != 0) {
                double combatPowerAdvantage     = power / (double)enemyCombatPower;

                if (combatPowerAdvantage >= (1 - gameEnableCombatPowerAdvantage)) {
                    _bEnableStart = true;
                }
            }
        } 
        else if (combatCompareResult != MyEnum.CombatPowerCompareResult.Disadvantage) {
            _bEnableStart = true;
        }

        if (_bEnableStart) {
            ClearTicketButton.interactable = true;
            StartButton.interactable = true;
        }
        else {
            ClearTicketButton.interactable = false;
            StartButton.interactable = false;
        }

        // 클리어티켓 사용
        this.CampaignClearTicketInfo.SetActive(_GameMode == MyEnum.GAME_MODE.Campaign);
        ClearTicketButton.SetActive(_GameMode == MyEnum.GAME_MODE.Campaign);
	}

	private void UpdateTotalTimeAndCount(int count) {
		// The label shows the slider's current value, while count drives the total duration; for
		// example, 30 seconds per play times 9 plays shows 270 seconds.
		TargetPlayCount.SetText("{0}/{1}", CountSlider.Value, MaxPlayCount);

		if (_bEnableStart) {
			SecondsPerPlayText.SetText(CMDateTime.GetLeftTimeString(TimeSpan.FromSeconds(_SecondsPerPlay), false));
			TotalDurationTimeText.SetText(CMDateTime.GetLeftTimeString(TimeSpan.FromSeconds(_SecondsPerPlay * count), false));
		}
        else {
            SecondsPerPlayText.SetText("{BackgroundPlay_Disable}");
            TotalDurationTimeText.SetText("{BackgroundPlay_Disable}");
        }

        // 필요스태미나
        if(_PVEGameIndex != null) {
            int myStamina				= MyAccountInfo.Instance.Stamina.Value;        
            int staminaPerPlay			= TableUtils.Tables.PveGameInfo.Get(_PVEGameIndex, "StaminaCost").AsInt;
            NeedStaminaAndCurrentStaminaText.SetText("{0}/{1}", staminaPerPlay * CountSlider.Value, myStamina);
        }
	}

    private void OnClickClearTicket() {
        if (CountSlider.Value <= 0) {
            MonoBehaviourSingleton<DialogManager>.Instance.CreateMessage("BackgroundPlayStart_InvalidCountValue");
            return;
        }

        // A missing ticket entry counts as zero tickets.
        JSONNode jTicket        = MyAccountInfo.Instance.GetInventoryProductByIndex("ClearTicket", "CampaignTicket");
        int myTicketCount       = jTicket != null ? jTicket["Count"].AsInt : 0;

        if (myTicketCount <= 0) {
            MonoBehaviourSingleton<DialogManager>.Instance.CreateMessage("nw_USER_NotFoundClearTicket");
            return;
        }

        int staminaPerPlay			= TableUtils.Tables.PveGameInfo.Get(_PVEGameIndex, "StaminaCost").AsInt;

        // The count sent is the smallest of the slider value, the plays current stamina covers,
        // and the tickets held. For example, slider 10, cost 6 and stamina 40 give 6 plays; with 4
        // tickets, 4 are sent.
        int clearCampaignPlayCount  = CountSlider.Value;

        if (staminaPerPlay * clearCampaignPlayCount > MyAccountInfo.Instance.Stamina.Value) {
            clearCampaignPlayCount  = MyAccountInfo.Instance.Stamina.Value / staminaPerPlay;
        }

        if (myTicketCount < clearCampaignPlayCount) {
            clearCampaignPlayCount   = myTicketCount;
        }

        // The request carries only each hero's Id and Position.
        JSONArray jHeroInfo     = new JSONArray();

        foreach (JSONNode heroInfo in _jSelectedHeroes) {
            JSONNode jHeroInfoNode      = new JSONClass();
            jHeroInfoNode["Id"]         = heroInfo["Id"].Value;
            jHeroInfoNode["Position"]   = heroInfo["Position"].AsInt;
            jHeroInfo.Add(jHeroInfoNode);
        }

        MonoBehaviourSingleton<HTTPNetworkManager>.Instance.ClearCampaign_AsObservable(_jGameInfo["Difficulty"].Value, _jGameInfo["Act"].AsInt, _jGameInfo["Step"].AsInt,
            jHeroInfo, jTicket["Id"], clearCampaignPlayCount).TakeUntilDisable(this).Subscribe(data => {
                bool changeHeroFlag = false;
                // changeHeroFlag is true only when the popup was reached from hero management in
                // Promotion or Evolve mode, read from the second element of the saved scene data.
                if (_lastSceneData._lastScene == LoadScene.LAST_SCENE.HeroManage && _lastSceneData._sceneData != null && _lastSceneData._sceneData.Length > 1) {
                    MyEnum.HeroManageType heroManageType = (MyEnum.HeroManageType)_lastSceneData._sceneData[1];
                    changeHeroFlag = heroManageType == MyEnum.HeroManageType.Promotion || heroManageType == MyEnum.HeroManageType.Evolve;
                }

                string title = Util.FormatTranslationString("BackgroundPlayCompletePopup_Title", _StageName);
                PopupWindow.PopupCreateData createData = new PopupWindow.PopupCreateData(MyEnum.POPUPWINDOW_CLOSETYPE.CLOSE_BUTTON);
                // The reward popup opens from the completion popup's close callback, so it appears
                // only after that popup is closed.
                createData._onCloseCallback = () => {  MonoBehaviourSingleton<DialogManager>.Instance.CreatePopup("BackgroundPlayRewardPopup", string.Empty, new object[] { data }); };
                MonoBehaviourSingleton<DialogManager>.Instance.CreatePopup("BackgroundPlayCompletePopup", title, new object[] { data, changeHeroFlag, _jPrevHeroes, _SecondsPerPlay, true }, createData);
            }).AddTo(this);
    }

    private void OnClickStart() {
        if (CountSlider.Value <= 0) {
            MonoBehaviourSingleton<DialogManager>.Instance.CreateMessage("BackgroundPlayStart_InvalidCountValue");
            return;
        }

        // 스테미나는 100으로 나눈자리까지만 표시가 되기때문에 실제로 부족하지 않아도 부족하다고 출력될 수 있다.
        // 그래서 따로 CountSlider.Value를 이용해 다시 체크해준다.
        int staminaPerPlay  = TableUtils.Tables.PveGameInfo.Get(_PVEGameIndex, "StaminaCost").AsInt;
        // The check below compares against the real stamina value rather than the displayed one.
        int count           = CountSlider.Value;


        if (staminaPerPlay * count > MyAccountInfo.Instance.Stamina.Value) {
            Action onOk = delegate () {
                // 스테미나 상점으로 이동
                MonoBehaviourSingleton<DialogManager>.Instance.DestroyAllPopupWindow();
                NormalShopPanel.OpenShopTab("StaminaGold");
            };

            // No cancel action is passed here; declining just leaves this popup open.
            MonoBehaviourSingleton<DialogManager>.Instance.CreateMessageWithAction("NotEnoughStamina", onOk, null);
            return;
        } 

        JSONArray jHeroInfo = new JSONArray();

        foreach (JSONNode heroInfo in _jSelectedHeroes) {
            JSONNode jHeroInfoNode      = new JSONClass();
            jHeroInfoNode["Id"]         = heroInfo["Id"].Value;
            jHeroInfoNode["Position"]   = heroInfo["Position"].AsInt;
            jHeroInfo.Add(jHeroInfoNode);
        }

        // Campaign requests identify the stage by Difficulty, Act and Step, while the other mode
        // sends Index, Difficulty and Step. On success, both close this popup and hide the current
        // panel.
        if (_GameMode == MyEnum.GAME_MODE.Campaign) {
            MonoBehaviourSingleton<HTTPNetworkManager>.Instance.Campaign_BackgroundPlayStart_AsObservable(_jGameInfo["Difficulty"].Value, _jGameInfo["Act"].AsInt, _jGameInfo["Step"].AsInt, jHeroInfo, count).TakeUntilDisable(this).Subscribe(_ => {
                ClosePopup();
                MonoBehaviourSingleton<PanelLayerManager>.Instance.HideCurrentPanel();
            }).AddTo(this);
        }
        else {
            MonoBehaviourSingleton<HTTPNetworkManager>.Instance.Episode_BackgroundPlayStart_AsObservable(_jGameInfo["Index"].Value, _jGameInfo["Difficulty"].Value, _jGameInfo["Step"].AsInt, jHeroInfo, count).TakeUntilDisable(this).Subscribe(_ => {
                ClosePopup();
                MonoBehaviourSingleton<PanelLayerManager>.Instance.HideCurrentPanel();
            }).AddTo(this);
        }
    }
}
