/*
 * Shows the account's event token count in a text, formatted by Util.toGN, while enabled.
 */
using UnityEngine;
using UnityEngine.UI;

using UniRx;

public class EventTokenInfo : MonoBehaviour
{
	public Text _text;

	private void OnEnable()
	{
		MonoBehaviourSingleton<MyAccountInfo>.Instance.EventToken.TakeUntilDisable(this).SubscribeToText(_text, Util.toGN).AddTo(this);
	}
}
