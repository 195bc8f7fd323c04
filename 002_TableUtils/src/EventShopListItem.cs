/*
 * Event shop list item that reuses NormalShopListItem with no changes.
 */
using UnityEngine;
using UnityEngine.UI;

public class EventShopListItem : NormalShopListItem
{
}
