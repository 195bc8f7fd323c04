/*
 * Shows a rarity badge for a guild war spell scroll. InitByIndex reads the Rarity field from the
 * scroll table and hands it to InitByRarity. InitByRarity shows the badge with a colored name and
 * a matching back image for Rare and Legend, and hides it for every other rarity.
 */
using UnityEngine;

public class GuildWarSpellScrollRarityDesc : MonoBehaviour
{
    public GameObject Container;
    public UnityEngine.UI.AtlasRawImage BackImage;
    public UnityEngine.UI.CustomText RarityText;

     #region Inherited Unity Event Functions
    void OnEnable()
    {
    }
    #endregion

    public void InitByIndex(string guildWarspellScrollIndex)
    {
        var jSpellScrollInfo = TableUtils.Tables.GuildWarSpellScrollInfo.Get(guildWarspellScrollIndex, "Rarity");
        string rarity = jSpellScrollInfo.Value;

        InitByRarity(rarity);
    }

    public void InitByRarity(string rarity)
    {
        var rarityType = ConstVar.GetHeroRarityType(rarity);
        if (rarityType == MyEnum.HeroRarityType.Rare || rarityType == MyEnum.HeroRarityType.Legend)
        {
            // Switch rarity color.
            Container.SetActive(true);

            RarityText.SetText(ConstVar.GetHeroRarityColoredName(rarityType));
            Singleton<TextureAtlasManager>.Instance.GetImage(TextureAtlasManager.KIND.PORTRAIT, HeroData.GetHeroRarityBackName(rarityType), BackImage);
        }
        else
        {
            // Hide rarity color.
            Container.SetActive(false);
        }
    }
}
