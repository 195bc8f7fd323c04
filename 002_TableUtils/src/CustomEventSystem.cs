/*
 * Persistent singleton that holds input-blocking and hovered-object state, and sizes the UI drag
 * threshold by screen density.
 */
using UnityEngine;
using UniRx;
using UnityEngine.EventSystems;
using SimpleJSON;

public partial class CustomEventSystem : MonoBehaviourSingleton<CustomEventSystem>
{
	protected override bool DontDestroy
	{
		get { return true; }
	}

	public GameObject CurrentOverGameObject { get; set; }

	public bool DisableInput { get; set; }

	protected override void Awake()
	{
		base.Awake();

		this.DisableInput = false;
		this.CurrentOverGameObject = null;
	}

    void Start()
    {
        // Half a centimetre in pixels, truncated by the cast: at 254 dpi, 0.5 * 254 / 2.54 = 50.
        GetComponent<EventSystem>().pixelDragThreshold = (int)(0.5f * Screen.dpi / 2.54f);
    }
}
