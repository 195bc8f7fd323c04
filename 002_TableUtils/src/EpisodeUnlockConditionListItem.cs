/*
 * List item holding a clear-state image and a condition text.
 */
using UnityEngine;
using UnityEngine.UI;

public class EpisodeUnlockConditionListItem : CustomLayoutItem
{
	public Image ClearImage;
	public CustomText ConditionText;
}
