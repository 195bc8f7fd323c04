/*
 * Shows one saved attack team as a clickable tile of hero icons with their combat power, plus
 * selected and already-in-use markers. Init fills the icon slots from the team's SelectedHeroes
 * array and clears both markers. OnEnable connects the button to the click callback until the tile
 * is disabled, and reconnects it each time the tile is enabled again.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using SimpleJSON;

public class GuildWarAttackTeamListItem : TileListItemBase
{
    #region Serialize Fields

    public PrefabAttacher[] HeroIconAttacher;

    public CustomText[] CombatPowerTexts;

    public GameObject SelectedImage;

    public GameObject AlreadyUsingImage;
    #endregion

    #region Fields

    public ExtendButton Button;

    public JSONNode AttackTeamData;

    Action<GuildWarAttackTeamListItem> _onClick;

    bool _selected;
    bool _alreadyUsing;
    #endregion

    #region Properties

    /// <summary>
    /// The setter keeps SelectedImage's visibility equal to the flag. AlreadyUsing below follows
    /// the same rule.
    /// </summary>
    public bool Selected
    {
        get { return _selected; }
        set
        {
            if (value)
                SelectedImage.SetActive(true);
            else
                SelectedImage.SetActive(false);

            _selected = value;
        }
    }

    public bool AlreadyUsing
    {
        get { return _alreadyUsing; }
        set
        {
            if (value)
                AlreadyUsingImage.SetActive(true);
            else
                AlreadyUsingImage.SetActive(false);

            _alreadyUsing = value;
        }
    }
    #endregion

    #region UnityMethods

    void OnEnable()
    {
        // TakeUntilDisable ends this subscription on disable, which is why it is made in OnEnable
        // rather than Awake.
        Button
            .OnClickAsObservable()
            .TakeUntilDisable(this)
            .Subscribe
            (
                _ =>
                {
                    if (_onClick != null)
                        _onClick(this);
                }
            )
            .AddTo(this);
    }
    #endregion

    #region Public Methods
    public void Init(JSONNode jData, Action<GuildWarAttackTeamListItem> onClick)
    {
        AttackTeamData = jData;
        _onClick = onClick;

        JSONArray selectedHeroes = AttackTeamData["SelectedHeroes"].AsArray;
        // The loop runs over the icon slots, not the heroes, so CombatPowerTexts needs at least as
        // many entries. Example: with 5 slots and 3 heroes, slots 0–2 are filled and slots 3–4 are
        // hidden; heroes beyond the slot count are not shown.
        for (int i = 0; i < HeroIconAttacher.Length; ++i)
        {
            PrefabAttacher iconAttacher = HeroIconAttacher[i];
            CustomText combatPowerText = CombatPowerTexts[i];

            if (i < selectedHeroes.Count)
            {
                HeroData heroData = new HeroData(selectedHeroes[i]);

                iconAttacher.SetActive(true);

                HeroIcon heroIcon = iconAttacher.Get<HeroIcon>();
                heroIcon.Init(heroData, MyEnum.HEROICON_TYPE.ONLY_ILE, true, true);
                // The hero icon's own button is disabled so that clicks on the tile are handled
                // only by this tile's Button.
                heroIcon.Button.enabled = false;

                combatPowerText.text = selectedHeroes[i]["CombatPower"].Value;
                combatPowerText.SetActive(true);
            }
            else
            {
                iconAttacher.SetActive(false);
                combatPowerText.SetActive(false);
            }
        }

        // Both markers are reset on every Init; the caller sets them afterwards as needed.
        Selected = false;
        AlreadyUsing = false;
    }
    #endregion
}
