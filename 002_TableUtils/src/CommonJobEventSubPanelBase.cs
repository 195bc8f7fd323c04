/*
 * Binds an event sub-panel to one time event by id. It reads that event's start and end times from
 * the account's time event data each time they are asked for.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class CommonJobEventSubPanelBase : MonoBehaviour {
	protected string _timeEventId;

	CompositeDisposable _disposable = new CompositeDisposable();

	protected virtual void Awake() {
	}

	/// <summary>
	/// Must run before GetStartAt or GetEndAt, because both look the event up by the id stored
	/// here.
	/// </summary>
	public virtual void Init(string timeEventId) {
		_timeEventId = timeEventId;
	}

	public CMDateTime GetStartAt() {
		var eventData = MonoBehaviourSingleton<MyAccountInfo>.Instance.GetTimeEventDataById(
			_timeEventId);
		return CMDateTime.ParseFromUTC(eventData["TimeLimitParams"]["StartAt"].Value);
	}

	protected CMDateTime GetEndAt() {
		var eventData = MonoBehaviourSingleton<MyAccountInfo>.Instance.GetTimeEventDataById(
			_timeEventId);
		return CMDateTime.ParseFromUTC(eventData["TimeLimitParams"]["EndAt"].Value);
	}
}
