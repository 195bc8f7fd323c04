/*
 * A custom layout list item that holds one HeroIcon reference.
 */
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

public class HeroIconCustomListItem : CustomLayoutItem
{
	public HeroIcon HeroIcon;
}
