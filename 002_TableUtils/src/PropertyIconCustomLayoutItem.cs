/*
 * Gives a custom layout item a PropertyIcon to set up.
 */
using UnityEngine;
using UnityEngine.UI;

public class PropertyIconCustomLayoutItem : CustomLayoutItem
{
    public PropertyIcon PropertyIcon;
}
