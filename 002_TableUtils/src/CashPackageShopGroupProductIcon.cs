/*
 * Holds a product icon and name text reference; no logic.
 */
using UnityEngine;
using UnityEngine.UI;

public class CashPackageShopGroupProductIcon : MonoBehaviour
{
    public PropertyIcon ProductIcon;
    public CustomText NameText;
}
