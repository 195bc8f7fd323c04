/*
 * Shows a maintenance notice in the system language and a live countdown to the end of maintenance
 * for the current world type, then hides all popups once that time passes. ApplyData expects
 * _data[0] to be the server info node and _data[1] to be a close callback, which OnDestroy
 * invokes. Refresh reads the title, contents and URL from Customs, then ticks once per second,
 * estimating server time as the reported Time plus the local time elapsed since Refresh ran. The
 * refresh button checks maintenance again and either redraws with the new info or hides every
 * popup.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

using SimpleJSON;

using UniRx;

public class WorldMaintenancePopup : PopupBase
{
	JSONNode _jInfo = null;

	System.Action _onClose = null;

	string _url;


	public ExtendButton	UrlButton;
	public ExtendButton	RefreshButton;

	public CustomText	Title;
	public CustomText	Contents;

	public CustomText	ServerTime;

	public CustomText	RemainingTime;

	CompositeDisposable		_disposable = new CompositeDisposable();

	protected override void ApplyData()
	{
		_jInfo = _data[0] as JSONNode;
		_onClose = _data[1] as System.Action;

		Refresh();
	}

	protected override void Awake()
	{
		base.Awake();

		UrlButton.OnClickAsObservable().TakeUntilDestroy(this).Subscribe(_ => 
		{
			Application.OpenURL(_url);
		});

		RefreshButton.OnClickAsObservable().TakeUntilDestroy(this).Subscribe(_ => 
		{
			System.Action		actRestart = () =>
			{
				PanelLayerManager.Instance.HideAllPopupWindows();
			};

			System.Action< JSONNode >	actOK = (info) =>
			{
				_jInfo = info;
				Refresh();
				
				GetComponentInParent< PopupWindow >().RecalculateRectTransform();
			};

			System.Action< JSONNode >	actError = (info) =>
			{
				PanelLayerManager.Instance.HideAllPopupWindows();
			};

			System.Action		actNext = () =>
			{
			};
			
			Util.CheckWorldMaintenance(
				actRestart,
				actOK,
				actError,
				actNext
			);
		});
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
		JSONNode	jCustoms = _jInfo["Customs"];
		{
			// Stored text holds literal backslash-n sequences, which are replaced with real line
			// breaks.
			Title.SetText((jCustoms["Maintenance_" + SystemSetting.SystemLanguage.ToString() + "_Title"].Value).Replace("\\n", "\n"));
			Contents.SetText((jCustoms["Maintenance_" + SystemSetting.SystemLanguage.ToString() + "_Contents"].Value).Replace("\\n", "\n"));

			_url = jCustoms["Maintenance_" + SystemSetting.SystemLanguage.ToString() + "_Url"].Value;
		}

		DateTime	startTime = DateTime.Now;
		DateTime	serverTime = (DateTime.Parse(_jInfo["Time"].Value));
		DateTime	maintenanceTimeTo = DateTime.Parse(jCustoms["Maintenance" + HTTPNetworkManager.WorldType.ToString() + "_To"]);

		// Clearing drops the previous ticker, so running Refresh again after a new check leaves
		// one countdown running.
		_disposable.Clear();

		// StartWith(-1) makes the first tick run at once rather than after one second.
		Observable.Interval(TimeSpan.FromSeconds(1)).StartWith(-1).TakeUntilDestroy(this).Subscribe(_ =>
		{
			TimeSpan	elapsedTime = DateTime.Now - startTime;
			DateTime	currentServerTime = (serverTime + elapsedTime);

			TimeSpan	leftTime = maintenanceTimeTo - currentServerTime;
			if ( leftTime.TotalSeconds < 0 )
			{
				currentServerTime = maintenanceTimeTo;
				PanelLayerManager.Instance.HideAllPopupWindows();
			}
			else
			{
				ServerTime.SetText(currentServerTime.ToString("yyyy-MM-dd HH:mm:ss"));
				RemainingTime.SetText(TimeManager.GetLeftTimeInFormat(leftTime, true));
			}

			RemainingTime.transform.parent.SetActive(false);
			RemainingTime.transform.parent.SetActive(true);
		}).AddTo(_disposable);
	}
}
