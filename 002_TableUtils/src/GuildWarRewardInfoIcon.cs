/*
 * Shows one reward as an icon with a caption. Init first calls Clear, which hides the Icon image
 * and destroys its children. It then has DynamicItem create the product's icon under the Icon
 * object and keeps the result in DynamicItemGameObject.
 */
using UnityEngine;
using UnityEngine.UI;

public class GuildWarRewardInfoIcon : MonoBehaviour
{
    private string            _assetName;

    public Image Icon;
    public CustomText Desc;

    public string _productType { get; private set; }
    public string _productIndex { get; private set; }
    public GameObject DynamicItemGameObject { get; private set; }

    public void Init(string productType, string productIndex, string description)
    {
        Clear();

        _productType = productType;
        _productIndex = productIndex;

        DynamicItemGameObject = MonoBehaviourSingleton<DynamicItem>.Instance.CreateIcon(productType, Icon.gameObject, false, MyEnum.RareEffectType.Never, productIndex, 0);

        Desc.text = description;
    }

    public void Clear()
    {
        _assetName = string.Empty;
        Icon.enabled = false;
        Icon.transform.DestroyAllChildren();
    }
}
