/*
 * Lets the player pick how many times to run a PVE stage in the background, limits that pick by
 * current stamina and a per-mode maximum, and sends the start request. MyApplyData must run first
 * to store the mode, stage index, game info and selected heroes. MyOnEnable then subscribes to
 * stamina changes, both buttons and the slider, and calls UpdateUI, which does nothing until data
 * has been applied. UpdateUI recomputes the affordable count, slider range, per-play time and
 * whether starting is allowed, and UpdateTotalTimeAndCount refreshes the count, time and stamina
 * texts. OnClickStart checks the count and stamina, builds the hero list and calls the campaign or
 * episode request, closing the popup on success.
 */
using UnityEngine;
using UnityEngine.UI;

using SimpleJSON;
using System;

using UniRx;

public class BackgroundPlayStartPanel : MonoBehaviour
{
    /// <summary>
    /// Starts at 250; MyApplyData replaces it from the config table for Campaign and Episode, so
    /// any other mode keeps 250.
    /// </summary>
    private int MaxPlayCount = 250;

    public CustomSlider CountSlider;
    public CustomText TargetPlayCount;
    public CustomText NeedStaminaAndCurrentStaminaText;
    public CustomText StaminaPerPlayText;
    public CustomText SecondsPerPlayText;
    public CustomText TotalDurationTimeText;

    public CampaignClearTicketInfo CampaignClearTicketInfo;

    public ExtendButton ClearTicketButton;
    public ExtendButton StartButton;

    public HelpPopupTrigger	HelpPopupTrigger;

    MyEnum.GAME_MODE    _GameMode;
    string              _StageName;
    string              _PVEGameIndex;
    JSONNode            _jGameInfo;
    JSONArray           _jSelectedHeroes;
    int                 _SecondsPerPlay;
    /// <summary>
    /// Plays affordable with current stamina, capped at MaxPlayCount; slider values above it are
    /// pushed back to it.
    /// </summary>
    int                 _AbleMaxCount;
    /// <summary>
    /// Set by UpdateUI from the difficulty result; it drives both buttons' interactable state and
    /// whether times or the disabled label are shown.
    /// </summary>
    bool                _bEnableStart;

    LoadScene.LastSceneData _lastSceneData;
    /// <summary>
    /// Keeps a single not-enough-stamina dialog open at a time while the slider is dragged; only
    /// the dialog's close callback resets it.
    /// </summary>
    bool bShowNotEnoughStamina = false;
    MyEnum.CombatPowerCompareResult _difficulty;

    CompositeDisposable _disposable = new CompositeDisposable();

    bool _isApplyDataComplete;

    public void MyAwake()
    {

    }

    /// <summary>
    /// Expected layout: 0 mode, 1 PVE index, 2 stage name, 3 game info, 4 selected heroes, 5 last
    /// scene data; an array shorter than six or a wrong element type throws here.
    /// </summary>
    public void MyApplyData(object[] _data)
    {
        _GameMode = (MyEnum.GAME_MODE)_data[0];
        _PVEGameIndex = (string)_data[1];
        _StageName = (string)_data[2];
        _jGameInfo = (JSONNode)_data[3];
        _jSelectedHeroes = (JSONArray)_data[4];
        _lastSceneData = (LoadScene.LastSceneData)_data[5];

        if (_GameMode == MyEnum.GAME_MODE.Campaign)
        {
            MaxPlayCount = TableUtils.Tables.UserConfigInfo.GetInt("CampaignBackgroundPlayGameMaxCount");
            HelpPopupTrigger.HelpIndex = "PVE_BackgroundPlay2";
        }
        else if (_GameMode == MyEnum.GAME_MODE.Episode)
        {
            MaxPlayCount = TableUtils.Tables.UserConfigInfo.GetInt("EpisodeBackgroundPlayGameMaxCount");
            HelpPopupTrigger.HelpIndex = "PVE_EpisodeBackgroundPlay2";
        }

        _isApplyDataComplete = true;
    }

    public void MyOnEnable(MyEnum.CombatPowerCompareResult difficulty)
	{
        _difficulty = difficulty;

        // Disposes the handlers from an earlier enable so repeated enables do not stack duplicate
        // subscriptions.
        _disposable.Clear();

        MonoBehaviourSingleton<MyAccountInfo>.Instance.Stamina.TakeUntilDestroy(this).Subscribe(_ =>
        {
            UpdateUI();
        }).AddTo(_disposable);

        ClearTicketButton.OnClickAsObservable().TakeUntilDestroy(this).Subscribe(_ => OnClickClearTicket()).AddTo(_disposable);
        StartButton.OnClickAsObservable().TakeUntilDestroy(this).Subscribe(_ => OnClickStart()).AddTo(_disposable);

        CountSlider.OnValueChangedAsObservable().TakeUntilDestroy(this).Subscribe(value =>
        {
            // Example: stamina 50 and cost 6 give _AbleMaxCount 8; dragging to 12 snaps the slider
            // back to 8 and shows the stamina dialog once.
            if (value > _AbleMaxCount)
            {
                CountSlider.Value = _AbleMaxCount;

                if (bShowNotEnoughStamina)
                    return;

                bShowNotEnoughStamina = true;

                Action onClickConfirmButton = () =>
                {
                    MonoBehaviourSingleton<DialogManager>.Instance.DestroyAllPopupWindow();
                    NormalShopPanel.OpenShopTab("StaminaGold");
                };

                Action onClickCloseButton = () =>
                {
                    bShowNotEnoughStamina = false;
                };

                MonoBehaviourSingleton<DialogManager>.Instance.CreateMessageWithAction("NotEnoughStamina", onClickConfirmButton, onClickCloseButton);
            }
            else
            {
                // Texts are refreshed only for in-range values; clamped values skip this call.
                UpdateTotalTimeAndCount((int)value);
            }
        }).AddTo(_disposable);

        UpdateUI();
	}

    void UpdateUI()
    {
        if (_isApplyDataComplete == false)
            return;

        int partyScore = 0;
        int dungeonScore = TableUtils.Tables.PveGameInfo.GetFinalCombatPower(_PVEGameIndex);

        // Party score is the sum of CombatPower for each selected hero, looked up by its Id.
        foreach (JSONNode jHero in _jSelectedHeroes)
        {
            HeroData heroData = MonoBehaviourSingleton<MyAccountInfo>.Instance.GetHeroData(jHero["Id"].Value);
            partyScore += heroData.CombatPower.Value;
        }

        int currentStamina = MonoBehaviourSingleton<MyAccountInfo>.Instance.Stamina.Value;
        int needStamina = TableUtils.Tables.PveGameInfo.Get(_PVEGameIndex, "StaminaCost").AsInt;

        // Integer division floors, so 50 stamina at cost 6 gives 8 plays; a cost of 0 would throw
        // DivideByZeroException.
        _AbleMaxCount = currentStamina / needStamina;

        if (_AbleMaxCount > MaxPlayCount)
        {
            _AbleMaxCount = MaxPlayCount;
        }

        // The slider may span past the affordable count; the value handler in MyOnEnable is what
        // holds the pick to _AbleMaxCount.
        CountSlider.Init(0f, MaxPlayCount, _AbleMaxCount);

        StaminaPerPlayText.SetText(needStamina.ToString());
        _SecondsPerPlay = TableUtils.Tables.ReservedGameTimeInfo.GetSecondsPerPlay(partyScore, dungeonScore);

        _bEnableStart = false;

        // Advantage allows start only when party/dungeon is at least 1 minus the reference value.
        // Example: reference 0.1 and dungeon 10000 allow party 9000 (0.9) but not 8900 (0.89). A
        // zero in any of the three values disables start.
        if (_difficulty == MyEnum.CombatPowerCompareResult.Advantage)
        {
            double playerTroopScore = partyScore;
            double pveGameDifficultyScore = dungeonScore;
            double judgePersent = TableUtils.Tables.GameConfigInfo.GetDouble("CampaignCombatPowerAdvantageReferenceValue");

            if (playerTroopScore == 0 || pveGameDifficultyScore == 0 || judgePersent == 0)
            {
                _bEnableStart = false;
            }
            else
            {
                double dPersent = playerTroopScore / pveGameDifficultyScore;

                if (dPersent >= (1 - judgePersent))
                {
                    _bEnableStart = true;
                }
                else
                {
                    _bEnableStart = false;
                }
            }
        }
        else if (_difficulty == MyEnum.CombatPowerCompareResult.Disadvantage)
        {
            // Disadvantage never allows start; any other result allows it.
            _bEnableStart = false;
        }
        else
        {
            _bEnableStart = true;
        }

        if (_bEnableStart)
        {
            ClearTicketButton.interactable = true;
            StartButton.interactable = true;
        }
        else
        {
            ClearTicketButton.interactable = false;
            StartButton.interactable = false;
        }

        UpdateTotalTimeAndCount(_AbleMaxCount);

        // The ticket info and clear-ticket button are hidden at the end of every refresh, whatever
        // _bEnableStart is.
        this.CampaignClearTicketInfo.SetActive(false);
        ClearTicketButton.SetActive(false);
    }

    void UpdateTotalTimeAndCount(int count)
    {
        // The count text reads the slider's current value, while the total time below uses the
        // count argument.
        TargetPlayCount.SetText("{0}/{1}", CountSlider.Value, MaxPlayCount);

        if (_bEnableStart)
        {
            SecondsPerPlayText.SetText(CMDateTime.GetLeftTimeString(TimeSpan.FromSeconds(_SecondsPerPlay), false));
            // Example: 30 seconds per play times 8 plays gives a 240-second total.
            TotalDurationTimeText.SetText(CMDateTime.GetLeftTimeString(TimeSpan.FromSeconds(_SecondsPerPlay * count), false));
        }
        else
        {
            SecondsPerPlayText.SetText("{BackgroundPlay_Disable}");
            TotalDurationTimeText.SetText("{BackgroundPlay_Disable}");
        }

        // Shows the stamina cost of the selected count over current stamina, e.g. 6 × 8 = 48 over
        // 50.
        if (_PVEGameIndex != null)
        {
            int currentStamina = MonoBehaviourSingleton<MyAccountInfo>.Instance.Stamina.Value;
            int needStamina = TableUtils.Tables.PveGameInfo.Get(_PVEGameIndex, "StaminaCost").AsInt;
            NeedStaminaAndCurrentStaminaText.SetText("{0}/{1}", (needStamina * CountSlider.Value), currentStamina);
        }
    }

    void OnClickClearTicket()
    {
        // A zero count is rejected before the clear-ticket flow is started.
        if (CountSlider.Value <= 0)
        {
            MonoBehaviourSingleton<DialogManager>.Instance.CreateMessage("BackgroundPlayStart_InvalidCountValue");
            return;
        }

        MonoBehaviourSingleton<GameReadyPanel>.Instance.OnClickClearTicketStart(CountSlider.Value);
    }

    void OnClickStart()
    {
        if (CountSlider.Value <= 0)
        {
            MonoBehaviourSingleton<DialogManager>.Instance.CreateMessage("BackgroundPlayStart_InvalidCountValue");
            return;
        }

        int requiredStamina = TableUtils.Tables.PveGameInfo.Get(_PVEGameIndex, "StaminaCost").AsInt;
        int playCount = CountSlider.Value;

        // Stamina is checked again at click time; this dialog has no close callback, so
        // bShowNotEnoughStamina is untouched.
        if (requiredStamina * playCount > MonoBehaviourSingleton<MyAccountInfo>.Instance.Stamina.Value)
        {
            Action onClickConfirmButton = () =>
            {
                MonoBehaviourSingleton<DialogManager>.Instance.DestroyAllPopupWindow();
                NormalShopPanel.OpenShopTab("StaminaGold");
            };

            MonoBehaviourSingleton<DialogManager>.Instance.CreateMessageWithAction("NotEnoughStamina", onClickConfirmButton);
            return;
        }

        // Each hero is copied with only its Id and Position, so no other fields of the
        // selected-hero nodes are sent.
        JSONArray heroData = new JSONArray();

        foreach (JSONNode jHero in _jSelectedHeroes)
        {
            JSONNode node = new JSONClass();
            node["Id"] = jHero["Id"].Value;
            node["Position"] = jHero["Position"].AsInt;
            heroData.Add(node);
        }

        // Campaign sends Difficulty, Act and Step; every other mode goes to the episode request
        // with Index, Difficulty and Step.
        if (_GameMode == MyEnum.GAME_MODE.Campaign)
        {
            // TakeUntilDisable drops the response if the panel is disabled first; on success the
            // parent ContinuousBackgroundPopup is closed and the current panel hidden.
            MonoBehaviourSingleton<HTTPNetworkManager>.Instance.Campaign_BackgroundPlayStart_AsObservable(_jGameInfo["Difficulty"].Value, _jGameInfo["Act"].AsInt, _jGameInfo["Step"].AsInt, heroData, playCount)
                .TakeUntilDisable(this)
                .Subscribe(_ =>
                {
                    base.GetComponentInParent<ContinuousBackgroundPopup>().MyClosePopup();
                    MonoBehaviourSingleton<PanelLayerManager>.Instance.HideCurrentPanel();
                })
                .AddTo(this);
        }
        else
        {
            MonoBehaviourSingleton<HTTPNetworkManager>.Instance.Episode_BackgroundPlayStart_AsObservable(_jGameInfo["Index"].Value, _jGameInfo["Difficulty"].Value, _jGameInfo["Step"].AsInt, heroData, playCount)
                .TakeUntilDisable(this)
                .Subscribe(_ =>
                {
                    base.GetComponentInParent<ContinuousBackgroundPopup>().MyClosePopup();
                    MonoBehaviourSingleton<PanelLayerManager>.Instance.HideCurrentPanel();
                })
                .AddTo(this);
        }
    }
}
