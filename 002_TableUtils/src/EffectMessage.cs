/*
 * Popup message that shows text at size 30 for a set duration, then plays its closing animation
 * and destroys itself after the delay that animation returns.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class EffectMessage : MonoBehaviour
{
    private float _duration = 0;
	public Text	Message;

	void	OnEnable()
	{
		GetComponent<PopupAnimation>().SetActive(true);
	}

    void OnDestroy()
    {
        // Stopping by name works because Init starts the coroutine with the same string.
        StopCoroutine("DelayedDestroy");
    }

	public void Init(string message, float duration)
	{
		Message.text = message;
		Message.fontSize = 30;
        _duration = duration;

		StartCoroutine("DelayedDestroy");
	}

	private IEnumerator DelayedDestroy()
	{
		yield return new WaitForSeconds(_duration);
		
		float delay = GetComponent<PopupAnimation>().SetActive(false);
        DestroyObject(gameObject, delay);
	}
}
