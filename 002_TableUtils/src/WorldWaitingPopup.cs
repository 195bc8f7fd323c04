/*
 * Shows an estimated queue position that counts down from the server's WaiterCount, assuming one
 * waiter leaves every GlobalVariable.LoginProcessTime milliseconds, and hides all popups once the
 * estimate reaches zero. ApplyData records the start time and count, and Refresh then reschedules
 * itself on a random 1 to 5 second timer.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using SimpleJSON;

using UniRx;

using BestHTTP.SocketIO;

public class WorldWaitingPopup : PopupBase
{
	System.Action	_onClose;

	DateTime	_startTime;
	int	_currentWaiterCount = 0;
	int	_startWaiterCount = 0;

	CompositeDisposable				_disposable = new CompositeDisposable();

	public CustomText			OrderText;

	protected override void ApplyData()
	{
		JSONNode	resJson	= _data[0] as JSONNode;
		_onClose = _data[1] as System.Action;

		_startTime = DateTime.Now;
		_startWaiterCount = _currentWaiterCount = resJson["WaiterCount"].AsInt;

		Refresh();
	}

	protected override void Awake()
	{
		base.Awake();
	}

	void OnDestroy()
	{
		if ( _onClose != null )
		{
			_onClose();
		}
	}

	void Refresh()
	{
		TimeSpan	elapsedTime = DateTime.Now - _startTime;

		// The int cast applies before the division, so 10 waiters at 2000 ms each with 4500 ms
		// elapsed gives 10 - 2 = 8.
		_currentWaiterCount = _startWaiterCount - (int)elapsedTime.TotalMilliseconds / GlobalVariable.LoginProcessTime;

		OrderText.SetText("{WorldWaitingPopup_Order}", _currentWaiterCount);

		_disposable.Clear();

		int			nextTime_MilliSeconds = UnityEngine.Random.Range(1000, 5000);
		if ( _startWaiterCount - (int)elapsedTime.Add(TimeSpan.FromMilliseconds(nextTime_MilliSeconds)).TotalMilliseconds / GlobalVariable.LoginProcessTime <= 0 )
		{
			// If the random delay would pass the moment the count hits zero, the wait is shortened
			// to end at that moment; for example, 10 waiters at 2000 ms with 18000 ms elapsed
			// waits 2000 ms.
			nextTime_MilliSeconds = (_startWaiterCount * GlobalVariable.LoginProcessTime) - (int)elapsedTime.TotalMilliseconds;
		}

		Observable
			.Timer(TimeSpan.FromMilliseconds(nextTime_MilliSeconds))
			.TakeUntilDestroy(this)
			.Subscribe(_ =>
			{
				if ( _startWaiterCount - (int)elapsedTime.Add(TimeSpan.FromMilliseconds(nextTime_MilliSeconds)).TotalMilliseconds / GlobalVariable.LoginProcessTime <= 0 )
				{
					PanelLayerManager.Instance.HideAllPopupWindows();
				}
				else
				{
					Refresh();
				}
			})
			.AddTo(_disposable);
	}
}
