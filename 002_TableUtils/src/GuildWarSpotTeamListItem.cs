/*
 * Shows a single defence team as one row of a guild war spot's team list. Init binds the row to a
 * spot and an optional click callback and colors its background by team. SetData stores the raw
 * defence team node and its hero indices. UpdateDisplayedItem hides every section and then
 * rebuilds the visible ones from that node. Whether details are blinded depends on the spot type,
 * the spot owner and the team's DefenceCount, and a present attacker swaps the hero icons for
 * battle info.
 */
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
public class GuildWarSpotTeamListItem : CustomLayoutItem, IDisplayedListItem
{
    public ExtendButton Button;
    public Image SelectedImage;
    public GameObject MasterInfoContainer;
    public PrefabAttacher MasterIconAttacher;
    public UnityEngine.UI.CustomText NicknameText;
    public UnityEngine.UI.CustomText CombatPowerText;
    public GameObject DefenceInfoContainer;
    public UnityEngine.UI.CustomText DefenceCountText;
    public GameObject GuildInfoContainer;
    public PrefabAttacher GuildMarkIconAttacher;
    public UnityEngine.UI.CustomText GuildNameText;
    public GameObject BattleInfoContainer;
    public PrefabAttacher BattleInfoGuildMarkIconAttacher;
    public PrefabAttacher BattleInfoMasterIconAttacher;
    public UnityEngine.UI.CustomText BattleInfoNicknameText;
    public GameObject HeroIconContainer;
    public PrefabAttacher[] HeroIconAttachers;
    public UnityEngine.UI.CustomText[] CombatPowerTexts;
    public List<string> HeroIndices = new List<string>(); // DefenceTeamData["SelectedHeroes"] array order.
    public GameObject BossContainer;
    public UnityEngine.UI.Image DeactiveCoverImage;

    private GuildWarSpot _guildWarSpot;
    public JSONNode DefenceTeamData;
    private System.Action<GuildWarSpotTeamListItem> _onClick;

    /// <summary>
    /// The setter refreshes SelectedImage only when the value changes. Init writes _selected
    /// directly, so the image catches up at the next UpdateDisplayedItem.
    /// </summary>
    public bool Selected
    {
        get => _selected;
        set
        {
            bool isSame = _selected == value;
            _selected = value;

            if (isSame == false)
                UpdateSelected();
        }
    }
    private bool _selected;

    /// <summary>
    /// Reflects the state left by the last UpdateDisplayedItem, which shows battle info only when
    /// the node names an attacker.
    /// </summary>
    public bool IsAttacking => BattleInfoContainer.activeSelf;

    #region Unity Event Functions

    private void Awake()
    {
        // Subscribed once for the object's lifetime. _onClick is read when the click happens, so a
        // later Init can replace or clear it.
        Button.OnClickAsObservable().TakeUntilDestroy(this).Subscribe(_ =>
        {
            if (_onClick != null)
                _onClick.Invoke(this);
        }).AddTo(this);
    }

    #endregion

    public void Init(GuildWarSpot guildWarSpot, System.Action<GuildWarSpotTeamListItem> onClick = null)
    {
        _guildWarSpot = guildWarSpot;
        _onClick = onClick;

        Image backImage = Button.targetGraphic.GetComponent<Image>();
        // GuildWarTeamTypeForStyle is cast to int to index the color table, so its enum order must
        // line up with ConstVar.GuildWarTeamColor.
        backImage.color = ConstVar.GuildWarTeamColor[(int)guildWarSpot.GuildWarTeamTypeForStyle];

        _selected = false;
    }

    public void SetData(JSONNode data)
    {
        // Save raw data.
        DefenceTeamData = data;

        // Parse heroIndex.
        HeroIndices.Clear();
        // Indices are kept in SelectedHeroes array order, so HeroIndices[i] matches the i-th hero
        // icon filled by UpdateHeroIcon.
        JSONArray jSelectedHeroes = DefenceTeamData["SelectedHeroes"].AsArray;
        for (int i = 0; i < jSelectedHeroes.Count; i++)
        {
            JSONNode jHero = jSelectedHeroes[i];
            HeroIndices.Add(jHero["Index"].Value);
        }
    }

    // IDisplayedListItem
    public void UpdateDisplayedItem()
    {
        // 1. Master info.
        MasterInfoContainer.SetActive(false);
        // Every section starts hidden, so a reused row keeps nothing from its previous data.
        // GuildInfoContainer is not re-enabled by this method.
        BossContainer.SetActive(false);
        // 2. Defence info.
        DefenceInfoContainer.SetActive(false);
        // 3. Guild info.
        GuildInfoContainer.SetActive(false);
        // 4. Hero Icons info.
        HeroIconContainer.SetActive(false);
        // 5. Battle info.
        BattleInfoContainer.SetActive(false);
        DeactiveCoverImage.SetActive(false);
        CombatPowerText.SetActive(false);

        bool isBlindInfo = false;
        if (_guildWarSpot.GuildWarSpotType == MyEnum.GuildWarSpotType.Neutral)
        {
            // Not blind info.
            isBlindInfo = false;
        }
        else
        {
            // Blind if the spot is not ours and DefenceCount is 0.
            int defenceCount = DefenceTeamData["DefenceCount"].AsInt;
            // On a non-neutral spot owned by the other team, a defence team with DefenceCount 0 is
            // blinded. A team with DefenceCount 2, or any team on a spot of our own team, shows
            // full details.
            isBlindInfo = ((_guildWarSpot.GuildWarTeamTypeForOwner != GuildWarManager.Instance.MyGuildWarTeamType) && (defenceCount == 0));
        }

        // Update master info.
        UpdateMasterInfo(isBlindInfo);

        string attackerNickname = DefenceTeamData["Attacker"]["Nickname"].Value;
        // An empty attacker nickname means no battle is shown, so the hero icons are rebuilt.
        // Otherwise battle info replaces them and IsAttacking becomes true.
        if (string.IsNullOrEmpty(attackerNickname))
        {
            ClearHeroIcon();
            UpdateHeroIcon(isBlindInfo);
        }
        else
        {
            UpdateBattleInfo();
        }

        // Neutral spots show the team's combat power, and other spots show the defence count
        // instead.
        if (_guildWarSpot.GuildWarSpotType == MyEnum.GuildWarSpotType.Neutral)
        {
            // Combat power.
            CombatPowerText.SetActive(true);
            CombatPowerText.text = DefenceTeamData["CombatPower"].Value;
        }
        else
        {
            // Defence count.
            UpdateDefenceInfo();
        }

        UpdateSelected();
    }

    public void UpdateMasterInfo(bool isBlindInfo)
    {
        MasterInfoContainer.SetActive(true);

        bool isBoss = DefenceTeamData["DefenderType"].Value == "Boss";
        // A boss defender shows only its nickname and the boss container, never a master icon.
        BossContainer.SetActive(isBoss);
        MasterIconAttacher.SetActive(!isBoss);

        if (isBoss)
        {
            NicknameText.text = DefenceTeamData["Nickname"].Value;
        }
        else if (isBlindInfo)
        {
            // Blinded defenders get an empty master icon and a placeholder name key instead of
            // their real identity.
            MasterIconAttacher.Get<MasterIcon>().Init(string.Empty, 0, string.Empty, MyAuthInfo.Provider);

            NicknameText.text = "{GuildWar_OpponentGuildDedender}";
        }
        else
        {
            MasterIconAttacher.Get<MasterIcon>().Init(DefenceTeamData["Nickname"].Value, DefenceTeamData["Level"].AsInt, DefenceTeamData["Icon"].Value, MyAuthInfo.Provider);

            NicknameText.text = DefenceTeamData["Nickname"].Value;
        }
    }

    public void UpdateDefenceInfo()
    {
        DefenceInfoContainer.SetActive(true);

        DefenceCountText.SetText("{GuildWar_NumberOfDefenceCount}", DefenceTeamData["DefenceCount"].Value);
    }

    public void UpdateGuildInfo()
    {
        // Spots owned by team type C get no guild info, so the container stays hidden.
        if (_guildWarSpot.GuildWarTeamTypeForOwner == MyEnum.GuildWarTeamType.C)
            return;

        GuildInfoContainer.SetActive(true);

        JSONNode jGuildData = GuildWarManager.Instance.GetGuildData(_guildWarSpot.GuildWarTeamTypeForOwner);
        GuildInfo guildInfo = GuildInfoManager.GetGuildInfo(jGuildData["GuildId"].Value);
        // The guild mark and name are filled when GuildInfoUpdated emits, until the row is
        // disabled.
        guildInfo.GuildInfoUpdated.TakeUntilDisable(this).Subscribe(_ =>
        {
            GuildMarkIconAttacher.Get<GuildMarkIcon>().SetByGuildInfo(guildInfo);
            GuildNameText.text = guildInfo.GuildName;
        });
    }

    public void ClearHeroIcon()
    {
        // Hides every hero icon and clears every combat power text, so slots beyond the new team's
        // size stay empty after UpdateHeroIcon runs.
        HeroIconContainer.SetActive(true);

        for (int i = 0; i < HeroIconAttachers.Length; i++)
        {
            PrefabAttacher iconAttacher = HeroIconAttachers[i];
            iconAttacher.SetActive(false);
            UnityEngine.UI.CustomText combatPowerText = CombatPowerTexts[i];
            combatPowerText.text = string.Empty;
        }
    }

    public void UpdateHeroIcon(bool isBlindInfo)
    {
        HeroIconContainer.SetActive(true);

        JSONArray jSelectedHeroes = DefenceTeamData["SelectedHeroes"].AsArray;
        // Update hero icon.
        HeroIconContainer.SetActive(true);
        for (int i = 0; i < jSelectedHeroes.Count; i++)
        {
            JSONNode jHero = jSelectedHeroes[i];
            HeroData heroData = new HeroData(jHero);

            PrefabAttacher iconAttacher = HeroIconAttachers[i];
            iconAttacher.SetActive(true);
            UnityEngine.UI.CustomText combatPowerText = CombatPowerTexts[i];

            var heroIcon = iconAttacher.Get<HeroIcon>();
            // Blinded heroes show a reduced icon type, no tooltip, a click that only posts a
            // message, and "???" for combat power. The else branch restores the click and tooltip,
            // so a reused icon does not keep the blind behavior.
            if (isBlindInfo)
            {
                heroIcon.Init(heroData, MyEnum.HEROICON_TYPE.ONLY_I, true, true);
                heroIcon.EnableClickTooltip = false;
                heroIcon.OverrideOnClick(() => { MonoBehaviourSingleton<DialogManager>.Instance.CreateMessage("GuildWar_UnknownEnemyHeroIconDisableTooltip"); });

                combatPowerText.text = "???";
            }
            else
            {
                heroIcon.Init(heroData, MyEnum.HEROICON_TYPE.ONLY_ILE, true, true);
                heroIcon.OverrideOnClick(null);
                heroIcon.EnableClickTooltip = true;
                
                combatPowerText.text = jHero["CombatPower"].Value;
            }
        }
    }

    public void UpdateBattleInfo()
    {
        BattleInfoContainer.SetActive(true);

        var jAttacker = DefenceTeamData["Attacker"];
        string triedAt = jAttacker["TriedAt"].Value;
        int level = jAttacker["Level"].AsInt;
        string masterIcon = jAttacker["Icon"].Value;
        string nickname = jAttacker["Nickname"].Value;
        BattleInfoMasterIconAttacher.Get<MasterIcon>().Init(nickname, level, masterIcon, MyAuthInfo.Provider);
        BattleInfoNicknameText.text = nickname;

        // The attacker's guild is found by nickname, and its mark is filled once GuildInfoUpdated
        // emits.
        JSONNode jAttackerGuildData = GuildWarManager.Instance.GetGuildDataByNickname(nickname);
        GuildInfo guildInfo = GuildInfoManager.GetGuildInfo(jAttackerGuildData["GuildId"].Value);
        guildInfo.GuildInfoUpdated.TakeUntilDisable(this).Subscribe(_ =>
        {
            BattleInfoGuildMarkIconAttacher.Get<GuildMarkIcon>().SetByGuildInfo(guildInfo);
        });
    }

    public void UpdateSelected()
    {
        SelectedImage.SetActive(Selected);
    }
}
