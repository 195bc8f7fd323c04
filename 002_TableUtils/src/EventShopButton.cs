/*
 * Holds the button, image, texts and time-event state for one event shop entry. ClearData empties
 * the shop index and image path and drops the time event data.
 */
using UnityEngine;
using UnityEngine.UI;

using SimpleJSON;

public class EventShopButton : MonoBehaviour
{
	//--------------------------------------------------
	// [SerializeField] Properties
	//--------------------------------------------------
	public ExtendButton Button;
	public Image Image;
	public CustomText LabelText;
	public CustomText LeftTimeText;

	public TimeEventState TimeEventState;

	//--------------------------------------------------
	// Setter / Getter
	//--------------------------------------------------
	public string EventShopIndex { get; set; }
	public string ImagePath { get; set; }

	public void ClearData()
	{
		EventShopIndex = string.Empty;
		ImagePath = string.Empty;
		TimeEventState.TimeEventData = null;
	}
}
