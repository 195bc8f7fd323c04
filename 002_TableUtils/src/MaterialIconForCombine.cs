/*
 * Fills one combine-material slot from a JSON record found by product type and index: a target
 * shows the record's name and no required count, while an ingredient shows no name and its
 * CountForCombine.
 */
using UnityEngine;
using UnityEngine.UI;

public class MaterialIconForCombine : MonoBehaviour
{
	public PrefabAttacher PropertyIconPrefabAttacher;

	public CustomText NeedCountText;

	public CustomText NameText;

	public CustomText CountText;

	public void Init(string type, string Index, string count, bool bTarget = false)
	{
		PropertyIconPrefabAttacher.Get<PropertyIcon>().Init(type, Index);
		CountText.text = count;
		if (bTarget)
		{
			NameText.text = MonoBehaviourSingleton<JSONManager>.Instance.GetJSONNodeByProductType(type)[Index]["Name"].Value;
			NeedCountText.text = string.Empty;
		}
		else
		{
			NameText.text = string.Empty;
			int asInt = MonoBehaviourSingleton<JSONManager>.Instance.GetJSONNodeByProductType(type)[Index]["CountForCombine"].AsInt;
			// A zero or negative requirement leaves the text blank rather than showing 0.
			if (asInt > 0)
			{
				NeedCountText.text = asInt.ToString();
			}
			else
			{
				NeedCountText.text = string.Empty;
			}
		}
	}
}
