/*
 * Runs a job-event header panel. Init loads the account's time-event entry by id, reads the job
 * event index from its custom params, and fills the name and description from the job event table.
 * It then starts a once-per-second ticker that rewrites the end-time and time-left label.
 * GetEndAtBy reads _timeEventId, so base Init must run before it. The protected getters let
 * subclasses reach the table rows and the account's progress for this event, and they return null
 * until Init has stored an index.
 */
using System.Linq;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine.UI;
using UniRx;

public class JobEventSubPanelBase : CommonJobEventSubPanelBase
{
	public CustomText JobEventName;
	public CustomText JobEventDesc;
	public CustomText EndTimeAndLeftTime;

	protected string _jobEventIndex;

	private CompositeDisposable _disposable = new CompositeDisposable();


	public override void Init(string timeEventId)
	{
		base.Init(timeEventId);

		var timeEventData = MonoBehaviourSingleton<MyAccountInfo>.Instance.GetTimeEventDataById(timeEventId);
		// With no time event, the labels stay as they are and no ticker is started.
		if (timeEventData == null) return;
		_jobEventIndex = timeEventData["CustomParams"]["JobEventIndex"].Value;


		// Disposes any ticker from an earlier Init, so calling Init again does not leave two
		// timers writing the same label.
		_disposable.Clear();

		var jEventInfo = GetJobEventInfo();

		JobEventName.SetText((string)jEventInfo["Name"]);
		JobEventDesc.SetText((string)jEventInfo["Desc"]);

		var endAt = GetEndAtBy();

		// StartWith fills the label at once instead of a second later. TakeUntilDisable ends the
		// ticker when the panel is disabled, so a later Init is needed to restart it.
		Observable.Interval(System.TimeSpan.FromSeconds(1))
			.StartWith(-1L)
			.TakeUntilDisable(this)
			.Subscribe(_ =>
			{
				string endTime = endAt.ToLocalTime().ToString("MM/dd HH:mm");
				string leftTime = endAt.GetLeftTimeString(true, true);

				EndTimeAndLeftTime.SetText("{JobEventReward_EndTimeAndLeftTime}", endTime, CMDateTime.GetLocalTimeZoneOffsetString(), leftTime);
			})
			.AddTo(_disposable)
			.AddTo(this);
	}

	public CMDateTime GetStartAt()
	{
		var timeEventData = MonoBehaviourSingleton<MyAccountInfo>.Instance.GetTimeEventDataById(_timeEventId);
		return CMDateTime.ParseFromUTC(timeEventData["TimeLimitParams"]["StartAt"].Value);
	}

	CMDateTime GetEndAtBy()
	{
		var timeEventData = MonoBehaviourSingleton<MyAccountInfo>.Instance.GetTimeEventDataById(_timeEventId);
		return CMDateTime.ParseFromUTC(timeEventData["TimeLimitParams"]["EndAt"].Value);

	}

	protected JSONNode GetJobEventInfo()
	{
		if (string.IsNullOrEmpty(_jobEventIndex)) return null;

		return TableUtils.Tables.JobEventInfo.Get(_jobEventIndex);
	}

	protected List<JSONNode> GetJobInfo()
	{
		if (string.IsNullOrEmpty(_jobEventIndex)) return null;

		return TableUtils.Tables.JobInfo.GetByJobEventIndex(_jobEventIndex).ToList();
	}

	protected JSONNode GetJobEventData()
	{
		if (string.IsNullOrEmpty(_jobEventIndex)) return null;

		return MonoBehaviourSingleton<MyAccountInfo>.Instance.JobEventDatas.Value[_jobEventIndex];
	}
}
