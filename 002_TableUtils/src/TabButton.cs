/*
 * Holds the references for one tab button, which the tab lists fill in after cloning it.
 * Subclasses override TrySelect to refuse selection and OnInitialized to run setup after creation.
 */
using UnityEngine;
using UnityEngine.UI;

public class TabButton : MonoBehaviour
{
	public string EventValue
	{
		get;
		set;
	}

	public ExtendButton Button
	{
		get;
		set;
	}

	public Text Text
	{
		get;
		set;
	}

	public GameObject Object
	{
		get;
		set;
	}

	public Image RedAlarmImage;
	public Image GreenAlarmImage;

	protected virtual void Awake()
	{
		// The default arguments hide both alarm images at start.
		SetAlarm();
	}

	public virtual bool TrySelect()
	{
		return true;
	}

	public virtual void OnInitialized()
	{
	}

	public void SetAlarm(bool bRedAlarm = false, bool bGreenAlram = false)
	{
		if (null != RedAlarmImage)
		{
			RedAlarmImage.SetActive(bRedAlarm);
		}
		if (null != GreenAlarmImage)
		{
			GreenAlarmImage.SetActive(bGreenAlram);
		}
	}
}
