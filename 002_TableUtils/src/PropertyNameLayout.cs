using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;

public class PropertyNameLayout : MonoBehaviour
{
    public CustomText NameText;
    public CustomText DescText;

    public void Init(string productType, string productIndex, bool useAlignedName = true, bool showDesc = true)
    {
        NameText.text = DynamicItemName.GetName(productType, productIndex);
        DescText.text = showDesc && !string.IsNullOrEmpty(productIndex) ? JSONManager.GetSJObject(productType + "Info", true)[productIndex]["Description"].Value : string.Empty;
        DescText.SetActive(showDesc);
    }

    public void InitByRewardJSON(JSONNode reward)
    {
        Init(reward["Type"].Value, reward["Index"].Value);
    }

    public void SetNameManually(string name)
    {
        NameText.text = name;
    }

    public string GetName()
    {
        return NameText.text;
    }

    public void SetEmpty()
    {
        NameText.text = string.Empty;
        DescText.text = string.Empty;
    }
}
