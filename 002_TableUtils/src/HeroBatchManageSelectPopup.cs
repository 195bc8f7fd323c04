/*
 * Lets the player choose filters for batch-selecting heroes: rarity, role, evolve grade, and
 * whether skill-reinforce or transcendence material heroes count. It shows how many of the
 * supplied heroes match. ApplyData must run first, because it reads the callback, caller type and
 * hero list from _data and picks the saved-setting keys. OnEnable then restores every toggle from
 * those settings, or from config defaults, and subscribes to changes. UpdateUI recomputes the
 * matching set on each change and saves the toggle states. Confirm passes the chosen rarities,
 * roles, grades and include flags to the caller's callback.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using CodeStage.AntiCheat.Storage;
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class HeroBatchManageSelectPopup : PopupBase
{
    /// <summary>
    /// Selects which set of saved-setting keys is used; None leaves the keys unset and makes
    /// OnEnable and UpdateUI return at once.
    /// </summary>
    public enum ParentType
    {
        None,
        AllHeroList,
        SubInventory
    }

    public TileList RarityToggleTileList;
    public TileList RoleToggleTileList;
    public TileList EvolveGradeTileList;
    /// <summary>
    /// Index 0 admits heroes whose material type is SkillReinforce, and index 1 admits
    /// transcendence-material heroes.
    /// </summary>
    public Toggle[] IncludeHeroForSkillReinforceToggles;

    public CustomText DescText;

    public ExtendButton ConfirmButton;
    public ExtendButton CancelButton;

    /// <summary>
    /// Holds every rarity, role and evolve-grade toggle, gathered on each enable. UpdateUI tells
    /// the groups apart by parent transform, so each toggle must sit directly under its tile list.
    /// </summary>
    List<Toggle> _toggles;

    List<HeroData> _extractedHeroDatas;

    Action<List<string>, List<string>, List<int>, List<bool>> _onConfirm;
    ParentType _parentType;

    /// <summary>
    /// Holds the names of checked toggles. Every UpdateUI clears and refills these lists, and the
    /// same list instances are handed to the confirm callback.
    /// </summary>
    List<string> _checkedRarities = new List<string>();
    List<string> _checkedRoles = new List<string>();
    List<string> _checkedEvolveGrades = new List<string>();
    List<int> _checkedEvolveGradesAsInt = new List<int>();

    string _keyRarity;
    string _keyRole;
    string _keyEvolveGrade;
    
    string _keyIncludeHeroForSkillReinforce;
    string _keyIncludeHeroForTranscendence;

    List<HeroData> _heroDatas;

    protected override void Awake()
    {
        base.Awake();

        ConfirmButton.OnClickAsObservable().TakeUntilDestroy(this).Subscribe(_ =>
        {
            _onConfirm?.Invoke(_checkedRarities,
                               _checkedRoles,
                               _checkedEvolveGradesAsInt,
                               IncludeHeroForSkillReinforceToggles.Select(info => info.isOn).ToList());
            ClosePopup();
        }).AddTo(this);
        CancelButton.OnClickAsObservable().TakeUntilDestroy(this).Subscribe(_ =>
        {
            ClosePopup();
        }).AddTo(this);
    }

    protected override void ApplyData()
    {
        base.ApplyData();

        // _data must hold, in order, the confirm callback, a ParentType and the hero list to
        // filter; a cast throws if another type is passed.
        _onConfirm = (Action<List<string>, List<string>, List<int>, List<bool>>)_data[0];
        _parentType = (ParentType)_data[1];
        _heroDatas = (List<HeroData>)_data[2];

        // Each caller type keeps its own saved toggle states, so the two callers do not overwrite
        // each other's choices.
        if (_parentType == ParentType.AllHeroList)
        {
            _keyRarity = "Setting_HeroBatchExtract_RarityToggles";
            _keyRole = "Setting_HeroBatchExtract_RoleToggles";
            _keyEvolveGrade = "Setting_HeroBatchExtract_EvolveGradeToggles";
            _keyIncludeHeroForSkillReinforce = "Setting_HeroBatchExtract_IncludeHeroForSkillReinforce";
            _keyIncludeHeroForTranscendence = "Setting_HeroBatchExtract_IncludeHeroForTranscendence";
        }
        else if (_parentType == ParentType.SubInventory)
        {
            _keyRarity = "Setting_HeroSubInventoryBatchSelect_RarityToggles";
            _keyRole = "Setting_HeroSubInventoryBatchSelect_RoleToggles";
            _keyEvolveGrade = "Setting_HeroSubInventoryBatchSelect_EvolveGradeToggles";
            _keyIncludeHeroForSkillReinforce = "Setting_HeroSubInventoryBatchSelect_IncludeHeroForSkillReinforce";
            _keyIncludeHeroForTranscendence = "Setting_HeroSubInventoryBatchSelect_IncludeHeroForTranscendence";
        }
    }

    private void OnEnable()
    {
        if (_parentType == ParentType.None)
        {
            return;
        }

        #region RarityToggleTileList
        var defaultOptionJson = TableUtils.Tables.UserConfigInfo.GetJson("HeroExtractionDefaultOptions");

        // Each group is stored as a backtick-joined string of True/False flags, one per toggle in
        // display order. Without a saved value, the HeroExtractionDefaultOptions config supplies
        // it. Each flag read must parse as a bool, and the string needs at least as many entries
        // as the group has toggles.
        var rarityStr = MonoBehaviourSingleton<MyAccountInfo>.Instance.GetString(_keyRarity, defaultOptionJson["Rarity"].Value);
        var rarities = rarityStr.Split('`');

        var roleStr = MonoBehaviourSingleton<MyAccountInfo>.Instance.GetString(_keyRole, defaultOptionJson["Role"].Value);
        var roles = roleStr.Split('`');

        var evolveGradeStr = MonoBehaviourSingleton<MyAccountInfo>.Instance.GetString(_keyEvolveGrade, defaultOptionJson["EvolveGrade"].Value);
        var evolveGrades = evolveGradeStr.Split('`');

        var includeHeroForSkillReinforce = MonoBehaviourSingleton<MyAccountInfo>.Instance.GetBool(_keyIncludeHeroForSkillReinforce, false);
        var includeHeroForTranscendence = MonoBehaviourSingleton<MyAccountInfo>.Instance.GetBool(_keyIncludeHeroForTranscendence, false);

        RarityToggleTileList.Clear();
        RarityToggleTileList.Init();

        // Only two rarity toggles are built, Uncommon first, so saved flag 0 is Uncommon and flag
        // 1 is Common.
        var rarityList = new List<MyEnum.HeroRarityType>();
        rarityList.Add(MyEnum.HeroRarityType.Uncommon);
        rarityList.Add(MyEnum.HeroRarityType.Common);
        
        for (int index = 0; index < rarityList.Count; ++index)
        {
            var rarityType = rarityList[index];

            var listItem = RarityToggleTileList.GetItem<Toggle>(index);

            var result = bool.Parse(rarities[index]);

            // The toggle name doubles as its value: UpdateUI copies it into _checkedRarities and
            // compares it with GetHeroRarityTypeAsString.
            listItem.name = ConstVar.GetHeroRarityTypeAsString(rarityType);
            listItem.isOn = result;

            listItem.GetComponentInChildren<CustomText>().SetText(ConstVar.GetHeroRarityName(listItem.name));
        }

        RarityToggleTileList.UpdateLayout();

        RoleToggleTileList.Clear();
        RoleToggleTileList.Init();

        // Roles are shown in reverse enum order, and the saved role flags follow that reversed
        // order.
        var roleTypeList = Util.GetEnumList<MyEnum.HEROROLE_TYPE>();
        roleTypeList.Reverse();
        for (int i = 0; i < roleTypeList.Count; ++i)
        {
            var roleType = roleTypeList[i];

            var listItem = RoleToggleTileList.GetItem<Toggle>(i);

            var result = bool.Parse(roles[i]);

            listItem.name = roleType.ToString();
            listItem.isOn = result;

            listItem.GetComponentInChildren<CustomText>().SetText("{RoleFilter_" + listItem.name + "}");
        }

        RoleToggleTileList.UpdateLayout();

        EvolveGradeTileList.Clear();
        EvolveGradeTileList.Init();
        var maxEvolveGrade = TableUtils.Tables.HeroConfigInfo.GetInt("MaxHeroEvolveGrade");
        // Grades run from highest down. With MaxHeroEvolveGrade 5, the toggles are named 5, 4, 3,
        // 2, 1, so saved flag 0 is grade 5.
        for (int i = 0; i < maxEvolveGrade; ++i)
        {
            var listItem = EvolveGradeTileList.GetItem<Toggle>(i);

            var result = bool.Parse(evolveGrades[i]);

            listItem.name = (maxEvolveGrade - i).ToString();
            listItem.isOn = result;

            listItem.GetComponentInChildren<CustomText>().SetText("{NumberForEvolveGrade}", listItem.name);
        }

        EvolveGradeTileList.UpdateLayout();

        IncludeHeroForSkillReinforceToggles[0].isOn = includeHeroForSkillReinforce;
        IncludeHeroForSkillReinforceToggles[1].isOn = includeHeroForTranscendence;

        // Only active toggles are gathered, since includeInactive is not passed.
        _toggles = RarityToggleTileList.GetComponentsInChildren<Toggle>().ToList();
        _toggles.AddRange(RoleToggleTileList.GetComponentsInChildren<Toggle>().ToList());
        _toggles.AddRange(EvolveGradeTileList.GetComponentsInChildren<Toggle>().ToList());

        for (int i = 0; i < _toggles.Count(); ++i)
        {
            var each = _toggles[i];
            // TakeUntilDisable ends these subscriptions when the popup is hidden, so the
            // subscriptions made on the next enable do not stack handlers.
            each.onValueChanged.AsObservable().TakeUntilDisable(this).Subscribe(_ =>
            {
                UpdateUI();
            }).AddTo(this);
        }

        IncludeHeroForSkillReinforceToggles[0].onValueChanged.AsObservable().TakeUntilDisable(this).Subscribe(_ =>
        {
            UpdateUI();
        }).AddTo(this);

        IncludeHeroForSkillReinforceToggles[1].onValueChanged.AsObservable().TakeUntilDisable(this).Subscribe(_ =>
        {
            UpdateUI();
        }).AddTo(this);
        #endregion

        // Runs once with the restored states, so the count and saved settings are current before
        // any toggle changes.
        UpdateUI();
    }

    /// <summary>
    /// Rebuilds the checked sets from the toggles, counts the matching heroes and writes all toggle
    /// states back to the saved settings.
    /// </summary>
    private void UpdateUI()
    {
        if (_parentType == ParentType.None)
        {
            return;
        }

        _checkedRarities.Clear();
        _checkedRoles.Clear();
        _checkedEvolveGrades.Clear();
        _checkedEvolveGradesAsInt.Clear();

        List<string> rarityStr = new List<string>();
        List<string> roleStr = new List<string>();
        List<string> evolveGradeStr = new List<string>();
        foreach (var each in _toggles)
        {
            // Every toggle in a group adds one flag, whether on or off, so the saved string keeps
            // one entry per toggle in _toggles order.
            if (each.transform.parent == RarityToggleTileList.transform)
            {
                if (each.isOn)
                {
                    _checkedRarities.Add(each.name);
                }

                rarityStr.Add(each.isOn.ToString());
            }

            if (each.transform.parent == RoleToggleTileList.transform)
            {
                if (each.isOn)
                {
                    _checkedRoles.Add(each.name);
                }

                roleStr.Add(each.isOn.ToString());
            }

            if (each.transform.parent == EvolveGradeTileList.transform)
            {
                if (each.isOn)
                {
                    _checkedEvolveGrades.Add(each.name);
                    // Evolve-grade names are the numeric strings set in OnEnable, so int.Parse
                    // accepts them.
                    _checkedEvolveGradesAsInt.Add(int.Parse(each.name));
                }

                evolveGradeStr.Add(each.isOn.ToString());
            }
        }

        // A hero counts only if its rarity, role and evolve grade are all checked; a group with
        // nothing checked yields zero heroes.
        _extractedHeroDatas = _heroDatas.Where(heroData =>
        {
            var isCheckedRarity = _checkedRarities.Contains(heroData.GetHeroRarityTypeAsString());
            var isCheckedRoleType = _checkedRoles.Contains(heroData.GetHeroRoleTypeAsString());
            var isCheckedEvolveGrade = _checkedEvolveGradesAsInt.Contains(heroData.EvolveGrade.Value);

            bool canBeExtracted;
            // A hero with material type None passes this check. A SkillReinforce hero passes when
            // include toggle 0 is on. A hero that IsHeroMaterialTypeTranscendence accepts passes
            // when toggle 1 is on. Any other hero fails.
            if (IncludeHeroForSkillReinforceToggles[0].isOn && heroData.MaterialType == MyEnum.HeroMaterialType.SkillReinforce)
            {
                canBeExtracted = true;
            }
            else if (IncludeHeroForSkillReinforceToggles[1].isOn && Util.IsHeroMaterialTypeTranscendence(heroData.MaterialType))
            {
                canBeExtracted = true;
            }
            else
            {
                canBeExtracted = heroData.MaterialType == MyEnum.HeroMaterialType.None;
            }

            return isCheckedRarity && isCheckedRoleType && isCheckedEvolveGrade && canBeExtracted;
        }).ToList();

        DescText.SetText("{NumberOfTotal}", _extractedHeroDatas.Count());

        // Saving here persists every toggle change at once, even if the popup is then closed with
        // Cancel.
        MonoBehaviourSingleton<MyAccountInfo>.Instance.SetString(_keyRarity, string.Join("`", rarityStr.ToArray()));
        MonoBehaviourSingleton<MyAccountInfo>.Instance.SetString(_keyRole, string.Join("`", roleStr.ToArray()));
        MonoBehaviourSingleton<MyAccountInfo>.Instance.SetString(_keyEvolveGrade, string.Join("`", evolveGradeStr.ToArray()));
        MonoBehaviourSingleton<MyAccountInfo>.Instance.SetBool(_keyIncludeHeroForSkillReinforce, IncludeHeroForSkillReinforceToggles[0].isOn);
        MonoBehaviourSingleton<MyAccountInfo>.Instance.SetBool(_keyIncludeHeroForTranscendence, IncludeHeroForSkillReinforceToggles[1].isOn);
    }
}
