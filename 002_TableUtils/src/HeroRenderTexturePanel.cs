using UnityEngine;
using UnityEngine.UI;

public class HeroRenderTexturePanel : MonoBehaviour
{
    public RawImage HeroRawImage;

    public void Show(string heroIndex)
    {
        HeroRawImage.texture = Resources.Load<Texture2D>("Textures/Heroes/" + heroIndex);
        gameObject.SetActive(true);
    }
}
