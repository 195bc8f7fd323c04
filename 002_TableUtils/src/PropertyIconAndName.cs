/*
 * Shows a reward or product as an icon together with its name, and gives both child views the same
 * type and index. The reward-JSON path reads "Type" and "Index" from the node for the name. The
 * other path always asks for the aligned name layout.
 */
using UnityEngine;
using UnityEngine.UI;

public class PropertyIconAndName : MonoBehaviour
{
    public PropertyIcon _PropertyIcon;
    public PropertyNameLayout _PropertyNameLayout;


    /// <summary>
    /// 防具名・効果表現付き
    /// </summary>
    public void InitByRewardJSON(SimpleJSON.JSONNode jReward, MyEnum.RareEffectType rareEffectType = MyEnum.RareEffectType.Default, bool bUseAlignedName = false)
    {
        _PropertyIcon.InitByRewardJSON(jReward, rareEffectType);
        // The name comes from the same reward node the icon uses, and bUseAlignedName is passed
        // through unchanged.
        _PropertyNameLayout.Init(jReward["Type"].Value, jReward["Index"].Value, bUseAlignedName);
    }

    /// <summary>
    /// 防具名・効果表現付き
    /// </summary>
    public void Init(string productType, string productIndex, int nCount = 0, MyEnum.RareEffectType rareEffectType = MyEnum.RareEffectType.Default)
    {
        _PropertyIcon.Init(productType, productIndex, nCount, rareEffectType);
        // Unlike InitByRewardJSON, this path always requests the aligned name layout.
        _PropertyNameLayout.Init(productType, productIndex, true);
    }

    public PropertyIcon GetPropertyIcon()
    {
        return _PropertyIcon;
    }

    public void SetEmpty()
    {
        // Both children are cleared so no old icon or name is left showing.
        _PropertyIcon.SetEmpty();
        _PropertyNameLayout.SetEmpty();
    }
}
