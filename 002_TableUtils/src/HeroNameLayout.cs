using UnityEngine;
using UnityEngine.UI;

public class HeroNameLayout : MonoBehaviour
{
    public CustomText NameText;

    public void Init(HeroData heroData)
    {
        NameText.text = DynamicItemName.GetName("Hero", heroData.HeroIndex, false);
    }
}
