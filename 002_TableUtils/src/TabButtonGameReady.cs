/*
 * On enable, hides the alarm, but only while a GameReadyPanel instance exists.
 */
using UnityEngine;

public class TabButtonGameReady : TabButton
{
	public GameObject Alarm;

	void OnEnable()
	{
		if (null == MonoBehaviourSingleton<GameReadyPanel>.Instance)
		{
			return;
		}
		Alarm.SetActive(false);
	}
}
