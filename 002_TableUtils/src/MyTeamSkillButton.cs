/*
 * Shows a reserved-order badge on a team skill button: a positive order shows the number, and zero
 * or less hides it. The order is cleared on Awake, at the end of each wave through a static battle
 * event, and whenever auto mode turns off while the button is enabled.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class MyTeamSkillButton : MonoBehaviour 
{
	public GameObject ReservedContainer;
	public Text ReservedOrderText;

	private int _reservedOrder;
	public int ReservedOrder
	{
		get
		{
			return _reservedOrder;
		}
		set
		{
			_reservedOrder = value;
			if (_reservedOrder <= 0)
			{
				ReservedContainer.SetActive(false);
			}
			else
			{
				ReservedContainer.SetActive(true);
				ReservedOrderText.text = _reservedOrder.ToString();
			}
		}
	}

	private void Awake()
	{
		ReservedOrder = 0;
		BattleSceneManager.GoToNextWaveEnd_Handler += OnGoToNextWaveEnd;
	}

	private void OnDestroy()
	{
		BattleSceneManager.GoToNextWaveEnd_Handler -= OnGoToNextWaveEnd;
	}

	private void OnGoToNextWaveEnd()
	{
		ReservedOrder = 0;
	}

	private void OnEnable()
	{
		ReservedOrderText.gameObject.SetActive(false);
		// The subscription ends on disable and is renewed on each enable.
		MonoBehaviourSingleton<Battle_Panel_Play>.Instance.AutoMode
			.TakeUntilDisable(this)
			.Subscribe(autoMode =>
			{
				if(!autoMode)
				{
					ReservedOrder = 0;
				}
			});
	}
}
