/*
 * Shows a product icon with count 0 and the default rare effect, plus separate texts for the count
 * before and after a change.
 */
using UnityEngine;
using UnityEngine.UI;

public class PropertyIconChangeCount : MonoBehaviour
{
    public PrefabAttacher PropertyIconPrefabAttacher;
    public CustomText BeforeCountText;
    public CustomText AfterCountText;

    public void Init(string productType, string productIndex, int beforeCount, int afterCount)
    {
        PropertyIconPrefabAttacher.Get<PropertyIcon>().Init(productType, productIndex, 0, MyEnum.RareEffectType.Default);
        BeforeCountText.SetText(beforeCount.ToString());
        AfterCountText.SetText(afterCount.ToString());
    }
}
