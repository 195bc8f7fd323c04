/*
 * On enable, replaces the button's guide tag with this tab's event value.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class TabButtonHeroManage : TabButton
{
	public GameObject Alarm;

	void OnEnable()
	{
		gameObject.GetComponent<ExtendButton>().SetGuideTag(EventValue);
	}
}
