/*
 * Fills one list entry for a summonable hero from its hero-table row: it sets up an icon whose
 * click opens the hero viewer, shows the name, stores the parsed role and rarity, and loads a
 * card-frame portrait into the background.
 */
using MyEnum;
using UnityEngine;
using UnityEngine.UI;

public class SummonHeroItem : CustomLayoutItem
{
    public PrefabAttacher HeroIconPrefabAttacher;
    public Text HeroName;
    public AtlasRawImage BackImage;

    HEROROLE_TYPE HeroRoleType;
    HeroRarityType HeroRarityType;
    string HeroIndex;


    private void OnEnable()
    {
        
    }

    public void Init(string heroIndex)
    {
        var oParentRosterItemJSON = TableUtils.Tables.HeroInfo.Get(heroIndex);

        // The click callback below reads this field when clicked, not when Init runs, so a later
        // Init changes which hero opens.
        HeroIndex = oParentRosterItemJSON["Index"].Value;

        var heroIcon = HeroIconPrefabAttacher.Get<HeroIcon>();

        heroIcon.Init(HeroIndex, string.Empty, string.Empty, 1, 0, 0, 0, false);

        heroIcon.OverrideOnClick(() =>
        {
            MonoBehaviourSingleton<PanelLayerManager>.Instance.ShowPanel(PanelType.HeroViewer,
                () =>
                {
                    MonoBehaviourSingleton<HeroViewerPanel>.Instance.Init(HeroIndex, false);
                });
        });

        HeroName.text = oParentRosterItemJSON["AlignedName"].Value;

        // Enum.Parse throws if the RoleType text matches no HEROROLE_TYPE name.
        HeroRoleType = (HEROROLE_TYPE)System.Enum.Parse(typeof(HEROROLE_TYPE), oParentRosterItemJSON["RoleType"].Value);

        HeroRarityType = ConstVar.GetHeroRarityType(oParentRosterItemJSON["Rarity"].Value);

        // The frame image name is derived from the stored HeroIndex.
        Singleton<TextureAtlasManager>.Instance.GetImage(TextureAtlasManager.KIND.PORTRAIT, HeroData.GetCardFrameImageName(HeroIndex), BackImage);
    }
}
