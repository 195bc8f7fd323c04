using UnityEngine;
using UnityEngine.UI;

public class GodIcon : MonoBehaviour
{
    public AtlasRawImage Icon;
    public CustomText Name;

    public void Init(string godHeroIndex, string costumeIndex = "", bool isDownImage = false)
    {
        string imageName = TableUtils.Tables.HeroInfo.Get(godHeroIndex)[isDownImage ? "DownImage" : "Icon"].Value;
        Singleton<TextureAtlasManager>.Instance.GetImage(TextureAtlasManager.KIND.PORTRAIT, string.IsNullOrEmpty(costumeIndex) ? imageName : imageName + "_" + costumeIndex, Icon);
        Name.SetText("{0}", DynamicItemName.GetName("Hero", godHeroIndex, false));
    }
}
