using UnityEngine.UI;

public class AtlasRawImageAttacher : PrefabAttacher
{
    public void Set(TextureAtlasManager.KIND kind, string imageName)
    {
        Singleton<TextureAtlasManager>.Instance.GetImage(kind, imageName, Get<AtlasRawImage>());
    }
}
