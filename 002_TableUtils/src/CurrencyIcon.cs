/*
 * Shows a price with its currency icon and, when a discounted price is given, also shows
 * DeleteCostImage and the discount text; otherwise both are hidden. The two Init overloads differ
 * only in where the sprite comes from.
 */
using UnityEngine;
using UnityEngine.UI;

public class CurrencyIcon : MonoBehaviour
{
    public Image CurrencyImage;
    public CustomText CountText;

    public GameObject DeleteCostImage;
	public CustomText DiscountCostText;

    public void Init(string currencyType, string cost, string discountedCost = "")
    {
        // The sprite is looked up by currency type through DynamicItem.Instance, so that instance
        // must exist before this call.
        CurrencyImage.sprite = DynamicItem.Instance.GetCostSprite(currencyType);
        CountText.text = cost;
        if (string.IsNullOrEmpty(discountedCost))
        {
            DeleteCostImage.SetActive(false);
            DiscountCostText.text = string.Empty;
			DiscountCostText.SetActive(false);
        }
        else
        {
            DeleteCostImage.SetActive(true);
            // A discountedCost of "80" is shown as ">80".
            DiscountCostText.text = ">" + discountedCost;
			DiscountCostText.SetActive(true);
		}
    }

    /// <summary>
    /// Takes the sprite directly, with no lookup by currency type.
    /// </summary>
    public void Init(Sprite costSprite, string cost, string discountedCost = "")
    {
        CurrencyImage.sprite = costSprite;
        CountText.text = cost;
        if (string.IsNullOrEmpty(discountedCost))
        {
            DeleteCostImage.SetActive(false);
            DiscountCostText.text = string.Empty;
			DiscountCostText.SetActive(false);
        }
        else
        {
            DeleteCostImage.SetActive(true);
            DiscountCostText.text = ">" + discountedCost;
			DiscountCostText.SetActive(true);
		}
    }
}
