/*
 * A confirmation popup for one batch action on a list of heroes: extract, reinforce, protect or
 * unprotect. ApplyData unpacks a positional _data array (action type, confirm callback, reinforce
 * count, hero list, exp book counts by index) and draws the first hero's before and after icons.
 * Depending on the action, it fills the reward grid or the exp book container, then sets the
 * description and the selected hero count. Awake wires Confirm to run the callback that ApplyData
 * stored and then close, and Cancel to close only.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using CodeStage.AntiCheat.Storage;
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;

public class HeroBatchManageConfirmPopup : PopupBase
{
    public GameObject PrefabContainer;

    public CustomText SelectedHeroCountForApplyingText;

    public PrefabAttacher BeforeHeroIconAttacher;
    public PrefabAttacher AfterHeroIconAttacher;

    public AtlasRawImage BeforeHeroLockRawImage;
    public AtlasRawImage AfterHeroLockRawImage;

    public RectTransform ExpBookContainer;
    public PropertyIconChangeCount PrefabPropertyIconChangeCount;

    public CustomText DescText;

    public PropertyIcon PropertyIconPrefab;

    public RuneListItem RuneListItemPrefab;
    public GridLayoutGroup RewardGridLayoutGroup;

    public ExtendButton ConfirmButton;
    public ExtendButton CancelButton;

    private Action _onConfirm;

    protected override void Awake()
    {
        base.Awake();

        // Hides PrefabContainer as soon as the popup wakes, so whatever it holds is not shown.
        PrefabContainer.SetActive(false);

        // _onConfirm is only assigned in ApplyData, so it must run before Confirm is clicked; on a
        // null callback Invoke throws and ClosePopup is never reached.
        ConfirmButton.OnClickAsObservable().TakeUntilDestroy(this).Subscribe(_ =>
        {
            _onConfirm.Invoke();

            ClosePopup();
        }).AddTo(this);
        CancelButton.OnClickAsObservable().TakeUntilDestroy(this).Subscribe(_ =>
        {
            ClosePopup();
        }).AddTo(this);
    }

    private void OnEnable()
    {
    }

    protected override void ApplyData()
    {
        base.ApplyData();

        // All five slots are cast for every action type, so callers must fill each one with the
        // right type even when it goes unused (for example an int reinforce count for Protect); a
        // missing or mistyped slot throws InvalidCastException or NullReferenceException here.
        var heroBatchManageConfirmPopupType = ((MyEnum.HeroBatchManageConfirmPopupType)_data[0]);
        _onConfirm = (Action)_data[1];

        // Reinforce Hero Parameters
        int reinforceCount = (int)_data[2];
        var heroDatas = (List<HeroData>)_data[3];
        var expBookInfoByIndex = (Dictionary<string, int>)_data[4];

        // Only the first hero is drawn; the rest count only toward the selected total, and an
        // empty list throws here.
        var heroData = heroDatas[0];

        string desc = string.Empty;
        switch (heroBatchManageConfirmPopupType)
        {
            case MyEnum.HeroBatchManageConfirmPopupType.Extract:
                BeforeHeroIconAttacher.SetActive(true);
                AfterHeroIconAttacher.SetActive(false);
                BeforeHeroLockRawImage.SetActive(false);
                AfterHeroLockRawImage.SetActive(false);

                RewardGridLayoutGroup.SetActive(true);
                ExpBookContainer.SetActive(false);

                desc = "{HeroBatchExtractionDesc}";

                BeforeHeroIconAttacher.Get<HeroIcon>().Init(heroData, MyEnum.HEROICON_TYPE.ONLY_ILE, textureLoaded: true);

                // Clears the grid so icons from a previous ApplyData do not pile up; the runes and
                // reward icons below are all added after this.
                RewardGridLayoutGroup.transform.DestroyAllChildren();

                float RuneIconWidth = PropertyIconPrefab.GetComponent<RectTransform>().GetWidth();
                // At evolve grade 4 or higher, recyclable runes go into the grid ahead of the
                // reward icons, and the description switches to the added-rune key, replacing the
                // one set above.
                if (heroData.EvolveGrade.Value >= 4)
                {
                    var runes = TableUtils.Tables.RuneInfo.GetRecycleRunes(heroData);
                    Vector2 cellSize = RewardGridLayoutGroup.cellSize;
                    for (int i = 0; i < runes.Count; ++i)
                    {
                        var rune = runes[i];

                        var runeIda = GameObject.Instantiate(RuneListItemPrefab, RewardGridLayoutGroup.transform);
                        runeIda.SetData(rune);
                        // rune and runeIda are declared inside the loop, so each click handler
                        // captures its own item and shows that rune's Name as a tooltip anchored
                        // to it.
                        runeIda.RuneIconAttacher.Get<RuneIcon>().Button.OnClickAsObservable().TakeUntilDestroy(this).Subscribe(_ =>
                        {
                            MonoBehaviourSingleton<TooltipManager>.Instance.DisplayTooltipText(rune["Name"].Value, string.Empty, runeIda.gameObject, false);
                        }).AddTo(this);

                        // Stretches the rune icon to the grid cell size so it lines up with the
                        // reward icons in the same grid.
                        runeIda.RuneIconAttacher.Get<RuneIcon>().GetComponent<RectTransform>().SetSize(cellSize);
                    }

                    desc = "{HeroBatchExtractionAddedRuneDesc}";
                }
                else
                {  
                    desc = "{HeroBatchExtractionDesc}";
                }

                // ExtractionRewards holds a JSON string rather than an array, so its Value is
                // parsed again to get the reward list before Util reduces it to distinct rewards.
                var rewards = SimpleJSON.JSON.Parse(heroData.GetHeroEvolveInfo()["ExtractionRewards"].Value).AsArray;
                var altogetherRewards = Util.GetAllDistinctRewards(rewards);                
                foreach (var reward in altogetherRewards)
                {
                    var propertyIcon = GameObject.Instantiate(PropertyIconPrefab, RewardGridLayoutGroup.transform);
                    propertyIcon.EnableClickTooltip = true;
                    propertyIcon.InitByReward(reward);
                    // A reward whose amount varies shows a range instead of the count from
                    // InitByReward; with MinCount 2 and Count 5 the text becomes "2~5".
                    if (reward.Count != reward.MinCount)
                    {
                        propertyIcon.Count.text = $"{reward.MinCount}~{reward.Count}";
                        propertyIcon.Count.enabled = true;
                    }
                
                    propertyIcon.SetActive(true);
                }

                // childCount covers runes and reward icons together; for example 2 runes plus 2
                // rewards gives 4, so the grid fills vertically, while 3 or fewer fill
                // horizontally.
                if (RewardGridLayoutGroup.transform.childCount > 3)
                {
                    RewardGridLayoutGroup.startAxis = GridLayoutGroup.Axis.Vertical;
                }
                else
                {
                    RewardGridLayoutGroup.startAxis = GridLayoutGroup.Axis.Horizontal;
                }
                break;

            case MyEnum.HeroBatchManageConfirmPopupType.Reinforce:
                BeforeHeroIconAttacher.SetActive(true);
                AfterHeroIconAttacher.SetActive(true);
                BeforeHeroLockRawImage.SetActive(false);
                AfterHeroLockRawImage.SetActive(false);

                RewardGridLayoutGroup.SetActive(false);
                ExpBookContainer.SetActive(true);                

                var info = JSONManager.GetSJObject("ExpBookInfo");
                // Walks every ExpBookInfo key but shows only books with a positive amount in
                // expBookInfoByIndex; books missing from the inventory start from 0.
                foreach (var eachIndex in info.Keys)
                {
                    var each = info[eachIndex];
                    if (expBookInfoByIndex.ContainsKey(eachIndex) &&
                        expBookInfoByIndex[eachIndex] > 0)
                    {
                        int original = 0;
                        if (MonoBehaviourSingleton<MyAccountInfo>.Instance.InventoryExpBooksByIndex.ContainsKey(eachIndex))
                        {
                            var exibitinoInventeItemInfo = MonoBehaviourSingleton<MyAccountInfo>.Instance.InventoryExpBooksByIndex[eachIndex];
                            original = exibitinoInventeItemInfo["Count"].AsInt;
                        }
                        // delta is what remains after the batch uses its books: owning 10 and
                        // using 3 gives 7, which is passed to Init together with the original 10.
                        int delta = original - expBookInfoByIndex[eachIndex];
                        var propertyIconChangeCount = GameObject.Instantiate(PrefabPropertyIconChangeCount, ExpBookContainer);
                        propertyIconChangeCount.Init(MyEnum.PropertyType.ExpBook.ToString(), eachIndex, original, delta);
                    }
                }

                desc = "{HeroBatchReinforceDesc}";

                BeforeHeroIconAttacher.Get<HeroIcon>().Init(heroData, MyEnum.HEROICON_TYPE.ONLY_ILE, textureLoaded: true);

                // The after icon takes the same hero's index, costume and grades but receives
                // reinforceCount, so it previews the hero at the count the batch would apply.
                AfterHeroIconAttacher.Get<HeroIcon>().Init(
                    heroData.HeroIndex,
                    heroData.CostumeId.Value,
                    heroData.CostumeIndex,
                    heroData.EvolveGrade.Value,
                    heroData.TranscendenceGrade.Value,
                    heroData.PromotionGrade.Value,
                    reinforceCount, textureLoaded: true);
                break;

            // Protect and Unprotect draw the same hero on both sides; the only difference is which
            // side gets the lock overlay, after for Protect and before for Unprotect.
            case MyEnum.HeroBatchManageConfirmPopupType.Protect:
                BeforeHeroIconAttacher.SetActive(true);
                AfterHeroIconAttacher.SetActive(true);
                BeforeHeroLockRawImage.SetActive(false);
                AfterHeroLockRawImage.SetActive(true);
                Singleton<TextureAtlasManager>.Instance.GetImage(TextureAtlasManager.KIND.PORTRAIT, "lock", AfterHeroLockRawImage);

                RewardGridLayoutGroup.SetActive(false);
                ExpBookContainer.SetActive(false);

                desc = "{HeroBatchProtectDesc}";

                BeforeHeroIconAttacher.Get<HeroIcon>().Init(heroData, MyEnum.HEROICON_TYPE.ONLY_ILE, textureLoaded: true);

                AfterHeroIconAttacher.Get<HeroIcon>().Init(heroData, MyEnum.HEROICON_TYPE.ONLY_ILE, textureLoaded: true);
                break;

            case MyEnum.HeroBatchManageConfirmPopupType.Unprotect:
                BeforeHeroIconAttacher.SetActive(true);
                AfterHeroIconAttacher.SetActive(true);
                BeforeHeroLockRawImage.SetActive(true);
                AfterHeroLockRawImage.SetActive(false);
                Singleton<TextureAtlasManager>.Instance.GetImage(TextureAtlasManager.KIND.PORTRAIT, "lock", BeforeHeroLockRawImage);

                RewardGridLayoutGroup.SetActive(false);
                ExpBookContainer.SetActive(false);

                desc = "{HeroBatchUnprotectDesc}";

                BeforeHeroIconAttacher.Get<HeroIcon>().Init(heroData, MyEnum.HEROICON_TYPE.ONLY_ILE, textureLoaded: true);

                AfterHeroIconAttacher.Get<HeroIcon>().Init(heroData, MyEnum.HEROICON_TYPE.ONLY_ILE, textureLoaded: true);
                break;

            // An unknown type leaves desc empty and keeps each icon, grid and container in
            // whatever state it had before.
            default:
                break;
        }

        // The count comes from the whole list, even though only the first hero's icons are shown.
        SelectedHeroCountForApplyingText.SetText("{SelectedHeroCountForApplying}", heroDatas.Count);
        DescText.SetText(desc);
    }
}
