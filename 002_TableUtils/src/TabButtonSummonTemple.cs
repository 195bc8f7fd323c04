/*
 * Summon temple tab button whose UIFx effect starts hidden.
 */
using UnityEngine;
using UnityEngine.UI;

public class TabButtonSummonTemple : TabButtonAlarm
{
	public GameObject UIFx;

	protected override void Awake ()
	{
		base.Awake();
		UIFx.SetActive(false);
	}
}
