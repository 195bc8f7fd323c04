/*
 * Shows one icon per product type and caches each instantiated container by type, so switching
 * types reuses objects. Init hides the previous type's container, then re-initializes a cached one
 * or instantiates a new one through the DynamicItem singleton, and finally records the type and
 * index for the next call.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class CachedPropertyIcon : MonoBehaviour
{
    public Text CountText;
    public GameObject DynamicItemContainerPrefab;
    /// <summary>
    /// Entries are never removed, so each distinct product type is instantiated at most once per
    /// component.
    /// </summary>
    private Dictionary<string, GameObject> _dynamicItems = new Dictionary<string, GameObject>();

    public string _productType { get; private set; }
    public string ProductIndex { get; private set; }

    public GameObject DynamicItemContainers;

    private void Awake()
    {
        
    }

    public void Init(string productType, string productIndex, int nCount, int level = 0, string id = "", bool enableClickTooltip = false, MyEnum.RareEffectType rareEffectType = MyEnum.RareEffectType.Never)
    {
        GameObject icon_obj = null ;
        // Null on the first call, so nothing is hidden then.
        if (_productType != null && _productType != productType)
        {
            //이전 타입, 새로 바뀐 타입
            //이전 타입의 컨테이너 비활성
            if (_dynamicItems.TryGetValue(_productType, out icon_obj))
            {
                icon_obj.SetActive(false);
            }
        }
        if (_dynamicItems.TryGetValue(productType, out icon_obj))
        {
            icon_obj.SetActive(true);
            MonoBehaviourSingleton<DynamicItem>.Instance.InitIcon(productType, icon_obj, enableClickTooltip, false, productIndex, nCount, id);
        }
        else
        {
            icon_obj = GameObject.Instantiate(DynamicItemContainerPrefab, DynamicItemContainers.transform);
            MonoBehaviourSingleton<DynamicItem>.Instance.CreateIcon(productType, icon_obj, enableClickTooltip, rareEffectType, productIndex, nCount, id);
            // Add cannot hit a duplicate key here because this branch runs only when the lookup
            // missed.
            _dynamicItems.Add(productType, icon_obj);
        }

        // Level is set after either branch, so reused Equipment icons also get the new level.
        if (productType == "Equipment")
        {
            icon_obj.GetComponentInChildren<EquipmentIcon>().Level = level;
        }
        CountText.text = nCount.ToString();
        // Stored last so the next call can find and hide this type's container.
        _productType = productType;
        ProductIndex = productIndex;
    }
}
