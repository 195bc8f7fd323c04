using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;

public class PropertyIcon : MonoBehaviour
{
    public GameObject DynamicItemContainer;
    public CustomText Count;

    public string _productType = string.Empty;
    public string _productIndex = string.Empty;
    public bool EnableClickTooltip = true;

    public GameObject DynamicItemGameObject { get; private set; }

    public static void DisplayReward(List<JSONNode> rewards, PropertyIcon prefab, RectTransform rewardPanel, HorizontalLayoutGroup layoutGroup)
    {
        rewardPanel.DestroyAllChildren(null);
        foreach (JSONNode reward in rewards)
        {
            PropertyIcon propertyIcon = Instantiate(prefab, rewardPanel);
            propertyIcon.InitByRewardJSON(reward, MyEnum.RareEffectType.Default);
            propertyIcon.SetActive(true);
        }
        LayoutRebuilder.ForceRebuildLayoutImmediate(layoutGroup.GetComponent<RectTransform>());
    }

    public void Init(string productType, string productIndex, int count = 0, MyEnum.RareEffectType rareEffectType = MyEnum.RareEffectType.Default, string id = "")
    {
        SetEmpty();
        _productType = productType;
        _productIndex = productIndex ?? string.Empty;

        DynamicItemGameObject = MonoBehaviourSingleton<DynamicItem>.Instance.CreateIcon(productType, DynamicItemContainer, EnableClickTooltip, rareEffectType, _productIndex, count, id);

        Count.text = count > 0 ? count.ToString() : string.Empty;
    }

    public void InitByRewardJSON(JSONNode reward, MyEnum.RareEffectType rareEffectType = MyEnum.RareEffectType.Default)
    {
        Init(reward["Type"].Value, reward["Index"].Value, reward["Count"].AsInt, rareEffectType, reward["Id"].Value);
    }

    public void InitByReward(TableUtils.Reward reward)
    {
        Init(reward.Type, reward.Index, reward.Count);
    }

    public void SetEmpty()
    {
        DynamicItemContainer.transform.DestroyAllChildren(null);
        DynamicItemGameObject = null;
        _productType = string.Empty;
        _productIndex = string.Empty;
        Count.text = string.Empty;
    }

    public string GetProductName()
    {
        return DynamicItemName.GetName(_productType, _productIndex);
    }
}
