using UnityEngine;
using UnityEngine.UI;

public class CostButton : ExtendButton
{
    public CustomText CostText;
    public Image CostIconImage;

    private int _cost;
    private MyEnum.CostType _costType;

    public void SetCost(int cost, MyEnum.CostType costType)
    {
        _cost = cost;
        _costType = costType;

        CostText.text = cost.ToString("N0");
        CostIconImage.SetActive(costType != MyEnum.CostType.None);
        if (costType != MyEnum.CostType.None)
            CostIconImage.sprite = MonoBehaviourSingleton<DynamicItem>.Instance.GetCostSprite(costType.ToString());
    }

    public int GetCost()
    {
        return _cost;
    }

    public MyEnum.CostType GetCostType()
    {
        return _costType;
    }
}
