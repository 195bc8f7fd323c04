using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;

public class SummonTempleMileageReward : MonoBehaviour
{
    public CustomText MileageText;

    public void UpdateUI(JSONNode summonTempleData, MyEnum.MileageRewardType mileageType)
    {
        MileageText.text = summonTempleData[mileageType.ToString()].AsInt.ToString();
    }
}
