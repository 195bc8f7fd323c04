/*
 * Shows one time-reward slot: its start time, its first reward's icon, a description, a countdown
 * and the widgets for its state. SetData fills the row and must run before a click or
 * RefreshLeftTime, because both read the stored slot data and start time. A click posts the slot's
 * Index to the server and opens a reward popup on success. On failure it shows a message, then
 * re-sends the current TimeRewardedAt value so that listeners redraw.
 */
using System;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.UI;

public class TimeRewardListItem : MonoBehaviour
{
	public CustomText NameText;
	public PrefabAttacher RewardPrefabAttacher;
	public CustomText DescText;
	public ExtendButton RewardButton;
	public GameObject RewardReceived;
	public CustomText LeftTimeText;
	public GameObject DisableCover;
	public GameObject Selected;
	private SimpleJSON.JSONNode _jData;
	private CMDateTime _startTimeAt;

	private void OnEnable()
	{
		// TakeUntilDisable ends this subscription on disable, so enabling the row again adds one
		// new handler rather than a second one.
		RewardButton.OnClickAsObservable().TakeUntilDisable(this).Subscribe(delegate
		{
			SimpleJSON.JSONClass jSONClass = new SimpleJSON.JSONClass();
			jSONClass["Index"] = _jData["Index"].Value;
			MonoBehaviourSingleton<HTTPNetworkManager>.Instance.Request("/user/time-rewards/receive", BestHTTP.HTTPMethods.Post, jSONClass).Subscribe(delegate(SimpleJSON.JSONNode jData)
			{
				DialogManager.CreateCommonRewardPopup("{TimeReward}", string.Empty, jData, false, MyEnum.GetBySomeWhereType.TimeRewards.ToString(), false, null);
			}, delegate(Exception e)
			{
				// Only an exception whose full string equals "InvalidIndex" shows the invalid-time
				// message; any other error goes to the generic request error handler.
				if (e.ToString() == "InvalidIndex")
				{
					MonoBehaviourSingleton<DialogManager>.Instance.CreateMessage("nw_TIME-REWARD_InvalidTime");
				}
				else
				{
					MonoBehaviourSingleton<HTTPNetworkManager>.Instance.ProcessRequestError(e);
				}
				// A forced notify with the unchanged value makes TimeRewardedAt subscribers
				// rebuild their rows after a failed claim.
				MonoBehaviourSingleton<MyAccountInfo>.Instance.TimeRewardedAt.SetValueAndForceNotify(MonoBehaviourSingleton<MyAccountInfo>.Instance.TimeRewardedAt.Value);
			}).AddTo(this);
		}).AddTo(this);
	}

	public void SetData (SimpleJSON.JSONNode jData, bool bCurrent, bool bRewardable, bool bSelected)
	{
        _jData = jData;

        // With null data the row keeps all of its widgets as they were, and only the stored data
        // is cleared.
        if(jData == null)
            return;
		
        _startTimeAt = CMDateTime.ParseFromHHMMSS(_jData["StartTime"].Value);
		// A start time that has already passed moves one day ahead, so with the server at 10:00 a
		// 09:00 slot counts down to 09:00 tomorrow.
		if (_startTimeAt < CMDateTime.ServerNow)
		{
			_startTimeAt = _startTimeAt.AddDays(1.0);
		}
		NameText.SetText("{TimeReward_Title}", _startTimeAt.ToLocalTime().ToString("HH:mm"));
		SimpleJSON.JSONNode jSONNode = _jData["Rewards"][0];
		PropertyIcon propertyIcon = RewardPrefabAttacher.Get<PropertyIcon>();
		// The icon is rebuilt only when the reward type or index changes, so repeated refreshes of
		// the same slot leave it alone.
		if (propertyIcon._productType != jSONNode["Type"].Value || propertyIcon._productIndex != jSONNode["Index"].Value)
		{
			propertyIcon.InitByRewardJSON(jSONNode);
		}
        DescText.SetText(_jData["RewardDesc"].Value);
		RefreshLeftTime();
		// A current slot shows the claim button if it can be claimed and the received mark if not,
		// while a slot that is not current shows only the countdown.
		RewardButton.SetActive(bCurrent && bRewardable);
		RewardReceived.SetActive(bCurrent && !bRewardable);
		LeftTimeText.SetActive(!bCurrent);
		DisableCover.SetActive(!bSelected);
		Selected.SetActive(bSelected);
	}

	public void RefreshLeftTime()
	{
		if (LeftTimeText.IsActive())
		{
			LeftTimeText.SetText("{TimeOfLeftTime}", _startTimeAt.GetLeftTimeString());
		}
	}
}
