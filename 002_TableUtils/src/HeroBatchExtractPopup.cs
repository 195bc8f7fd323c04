/*
 * Shows a popup where the player picks rarity, role and evolve-grade filters and then extracts all
 * matching unprotected heroes in one server request. OnEnable builds the three toggle lists from
 * saved settings, falling back to table defaults. It makes every toggle re-run UpdateUI and wires
 * the extract button, and these subscriptions end when the component is disabled. UpdateUI
 * recomputes the matching heroes, shows their count and saves the toggle states, so the button
 * always acts on the latest filter. A confirmation dialog appears only when a high-value hero
 * would be extracted.
 */
using System.Collections.Generic;
using System.Linq;
using BestHTTP;
using Lean;
using MyEnum;
using SimpleJSON;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class HeroBatchExtractPopup : PopupBase
{
    public TileList RarityToggleTileList;
    public TileList RoleToggleTileList;
    public TileList EvolveGradeTileList;
    public CustomText DescText;
    public ExtendButton ExtractBatchHeroButton;
    public GameObject UIFX_;

    private List<Toggle> _toggles;
    /// <summary>
    /// Names of the checked toggles, compared against hero rarity, role and grade strings in
    /// UpdateUI.
    /// </summary>
    private List<string> _checkedRarities = new List<string>();
    private List<string> _checkedRoles = new List<string>();
    private List<string> _checkedEvolveGrades = new List<string>();
    /// <summary>
    /// Heroes matching the current filters. It is written only by UpdateUI and is null until the
    /// first UpdateUI call at the end of OnEnable.
    /// </summary>
    private List<HeroData> _extractedHeroDatas;

    private void OnEnable()
    {
        UIFX_.SetActive(false);

        var node = TableUtils.Tables.UserConfigInfo.GetJson("HeroExtractionDefaultOptions");
        // Saved values are backtick-separated "True"/"False" strings, one per toggle in display
        // order, as UpdateUI writes them; the table node gives the default when nothing is saved.
        var rarities = MyAccountInfo.Instance.GetString("Setting_HeroBatchExtract_RarityToggles", node["Rarity"].Value).Split('`');
        var roles = MyAccountInfo.Instance.GetString("Setting_HeroBatchExtract_RoleToggles", node["Role"].Value).Split('`');
        var grades = MyAccountInfo.Instance.GetString("Setting_HeroBatchExtract_EvolveGradeToggles", node["EvolveGrade"].Value).Split('`');

        RarityToggleTileList.Clear();
        RarityToggleTileList.Init();
        // Only these two rarities get toggles, and rarities[i] is read by position, so the saved
        // string needs at least two entries.
        var rarityTypeList = new List<HeroRarityType>();
        rarityTypeList.Add(HeroRarityType.Uncommon);
        rarityTypeList.Add(HeroRarityType.Common);
        for (int i = 0; i < rarityTypeList.Count; i++)
        {
            var rarity = rarityTypeList[i];
            var toggle = RarityToggleTileList.GetItem<Toggle>(i);
            var isOn = bool.Parse(rarities[i]);
            toggle.name = rarity.ToString();
            toggle.isOn = isOn;
            toggle.GetComponentInChildren<CustomText>().SetText("{HeroRarity_" + toggle.name + "}");
        }
        RarityToggleTileList.UpdateLayout();

        RoleToggleTileList.Clear();
        RoleToggleTileList.Init();
        var heroRoleTypeList = Util.GetEnumList<HEROROLE_TYPE>();
        // After the reversal, each saved role value is matched to a toggle by its position in this
        // reversed order.
        heroRoleTypeList.Reverse();
        for (int i = 0; i < heroRoleTypeList.Count; i++)
        {
            var role = heroRoleTypeList[i];
            var toggle = RoleToggleTileList.GetItem<Toggle>(i);
            var isOn = bool.Parse(roles[i]);
            toggle.name = role.ToString();
            toggle.isOn = isOn;
            toggle.GetComponentInChildren<CustomText>().SetText("{RoleFilter_" + toggle.name + "}");
        }
        RoleToggleTileList.UpdateLayout();

        EvolveGradeTileList.Clear();
        EvolveGradeTileList.Init();
        var maxEvolutionGrade = TableUtils.Tables.HeroConfigInfo.GetInt("MaxHeroEvolveGrade");
        for (int i = 0; i < maxEvolutionGrade; i++)
        {
            var toggle = EvolveGradeTileList.GetItem<Toggle>(i);
            // Toggles run from highest to lowest grade: with a max of 5, i=0 is named "5" and i=4
            // is named "1". This makes grades[0] the top grade.
            toggle.name = (maxEvolutionGrade - i).ToString();
            // Grades beyond the end of the saved list start unchecked instead of reading past the
            // array.
            toggle.isOn = i < grades.Length && bool.Parse(grades[i]);
            toggle.GetComponentInChildren<CustomText>().SetText("{NumberForEvolveGrade}", toggle.name);
        }
        EvolveGradeTileList.UpdateLayout();

        // The toggles are gathered in rarity, role, grade order, and UpdateUI sorts them back into
        // groups by parent.
        _toggles = RarityToggleTileList.GetComponentsInChildren<Toggle>().ToList();
        _toggles.AddRange(RoleToggleTileList.GetComponentsInChildren<Toggle>().ToList());
        _toggles.AddRange(EvolveGradeTileList.GetComponentsInChildren<Toggle>().ToList());

        // Any toggle change re-filters the heroes and saves the settings immediately.
        for (var i = 0; i < _toggles.Count(); i++)
        {
            var toggle = _toggles[i];
            toggle.onValueChanged.AsObservable().TakeUntilDisable(this).Subscribe((_) =>
            {
                UpdateUI();
            });
        }

        this.ExtractBatchHeroButton.onClick.AsObservable().TakeUntilDisable(this).Subscribe(_ => {
            // With no matching heroes, a message is shown and no request is sent.
            if (_extractedHeroDatas.Count == 0)
            {
                MonoBehaviourSingleton<DialogManager>.Instance.CreateMessage("NoHeroesToExtract", null);
                return;
            }

            System.Action onYes = () =>
            {
                var param = new JSONClass();
                var HeroIds = new JSONArray();
                // The request body is {"HeroIds": [...]}, built from the matching list as it
                // stands when the player confirms.
                _extractedHeroDatas.ForEach(heroData => HeroIds.Add(heroData.HeroId));
                param["HeroIds"] = HeroIds;

                MonoBehaviourSingleton<HTTPNetworkManager>.Instance.Request("/user/hero/extract-all", HTTPMethods.Post, TapjoyWhence.HeroExtract, param)
                .TakeUntilDisable(this)
                .Subscribe(data => {
                    // On success, the popup and the current panel close, then the extraction
                    // effect plays. When it finishes, the reward popup shows the server's
                    // response.
                    MonoBehaviourSingleton<DialogManager>.Instance.Destroy("HeroBatchExtractPopup");
                    MonoBehaviourSingleton<PanelLayerManager>.Instance.HideCurrentPanel(false);
                    System.Action action = () =>
                    {
                        DialogManager.CreateCommonRewardPopup("{HeroExtractionReward}", string.Empty, data);
                    };

                    MonoBehaviourSingleton<HeroExtractRenderTextureEffectPanel>.Instance.Show(action, MyEnum.HeroExtractRenderTextureEffectType.Extraction);
                });
            };

            bool isExtractDangerHero = false;
            foreach (var data in _extractedHeroDatas)
            {
                // A hero of Superior rarity or higher, or at evolve grade 3 or above, counts as
                // high-value; one such hero is enough to require confirmation.
                if (data.GetHeroRarityType() >= HeroRarityType.Superior || data.EvolveGrade.Value >= 3)
                {
                    isExtractDangerHero = true;
                    break;
                }
            }
            // 고급 이상의 영웅이 없을 때는 바로 실행
            if(isExtractDangerHero)
            {
                DialogManager.CreateYesNoPopup("{HeroBatchExtraction}", "{HeroBatchExtractionConfirmDesc}", onYes);
            }
            else
            {
                onYes();
            }
        });

        // Runs once so the count and the matching list are ready before any toggle changes.
        UpdateUI();
    }

    private void UpdateUI()
    {
        this._checkedRarities.Clear();
        this._checkedRoles.Clear();
        this._checkedEvolveGrades.Clear();

        var savedRarities = new List<string>();
        var savedRoles = new List<string>();
        var savedEvolveGrades = new List<string>();
        foreach (Toggle toggle in this._toggles)
        {
            // A toggle's parent decides which filter it belongs to; a toggle not directly under
            // one of the three lists is ignored.
            if (toggle.transform.parent == this.RarityToggleTileList.transform)
            {
                if (toggle.isOn) this._checkedRarities.Add(toggle.name);
                savedRarities.Add(toggle.isOn.ToString());
            }
            if (toggle.transform.parent == this.RoleToggleTileList.transform)
            {
                if (toggle.isOn) this._checkedRoles.Add(toggle.name);
                savedRoles.Add(toggle.isOn.ToString());
            }
            if (toggle.transform.parent == this.EvolveGradeTileList.transform)
            {
                if (toggle.isOn) this._checkedEvolveGrades.Add(toggle.name);
                savedEvolveGrades.Add(toggle.isOn.ToString());
            }
        }

        var allHeroDatas = MyAccountInfo.Instance.GetAllHeroDataByUnitType(UnitType.Hero);
        // A hero matches only if its rarity, role and grade are all checked and it is not
        // protected. Leaving any group empty therefore selects nothing. Example: checking only
        // Common, one role and grade "3" matches unprotected Common heroes of that role at grade
        // 3.
        this._extractedHeroDatas = allHeroDatas.Where((heroData) =>
        {
            var hasRarity = this._checkedRarities.Contains(heroData.GetHeroRarityTypeString());
            var hasRole = this._checkedRoles.Contains(heroData.GetRoleType().ToString());
            var hasEvolveGrade = this._checkedEvolveGrades.Contains(heroData.EvolveGrade.Value.ToString());
            var isProtected = heroData.Protected.Value;
            return hasRarity && hasRole && hasEvolveGrade && !isProtected;
        }).ToList();
        this.DescText.SetText("{NumberOfTotal}", _extractedHeroDatas.Count());

        // The states are saved in the same order OnEnable reads them, so reopening the popup
        // restores the last selection.
        MyAccountInfo.Instance.SetString("Setting_HeroBatchExtract_RarityToggles", string.Join("`", savedRarities.ToArray()));
        MyAccountInfo.Instance.SetString("Setting_HeroBatchExtract_RoleToggles", string.Join("`", savedRoles.ToArray()));
        MyAccountInfo.Instance.SetString("Setting_HeroBatchExtract_EvolveGradeToggles", string.Join("`", savedEvolveGrades.ToArray()));
    }
}
