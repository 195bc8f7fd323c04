using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;
using UniRx;

public class MissionEventType008_RewardItem : MonoBehaviour {
	public CustomText	   	Desc;
	public Image		   	Progress;
	public CustomText	   	Count;
	public PropertyIcon[]	RewardIcons;

	public ExtendButton		ShortCutButton;

	public ExtendButton		ReceiveRewardButton;
	public GameObject	   	ReceiveRewardEffect;

	public GameObject		Completed;

	string				_missionEventIndex;
	JSONNode			_subTableInfo;
	int					_slotInSubTableInfo;

	/// <summary>
	/// Both click handlers read the fields that Init sets, so Init must run before either button is
	/// clicked; TakeUntilDestroy ends both subscriptions when this object is destroyed.
	/// </summary>
	void Awake (){
		ShortCutButton.OnClickAsObservable ().TakeUntilDestroy (this).Subscribe (_ => {
			QuestInfoButton.ProcessQuickMenuInfo(_subTableInfo["QuickMenuIndex"]);
		});

		// Sends the event index and this row's Index; the response is not used.
		ReceiveRewardButton.OnClickAsObservable ().TakeUntilDestroy (this).Subscribe (_ => {
			MonoBehaviourSingleton<HTTPNetworkManager>.Instance.MissionEventType008_ReceiveReward_AsObservable (_missionEventIndex, _subTableInfo["Index"].Value).TakeUntilDestroy (this).Subscribe (__ => {
			});
		});
	}

	void OnEnable (){
	}

	/// <summary>
	/// Progress is read from missionEventInfo keys made of the row's Index plus "Count" or
	/// "UsedCount", and is 0 when a key is absent; slot picks the tier in the Count, Desc and
	/// Rewards arrays.
	/// </summary>
	public void Init(string missionEventIndex, JSONNode subTableInfo, int slot, JSONNode missionEventInfo){
		_missionEventIndex	   = missionEventIndex;
		_subTableInfo		   = subTableInfo;
		_slotInSubTableInfo	 = slot;

		var		countKey	   = subTableInfo["Index"].Value + "Count";
		var		usedCountKey   = subTableInfo["Index"].Value + "UsedCount";
		var		count		  = 0;
		var		usedCount	  = 0;
		var		targetCount	= subTableInfo["Count"][slot].AsInt;

		if (missionEventInfo.ContainsKey(countKey)){
			count = missionEventInfo[countKey].AsInt;
		}

		if (missionEventInfo.ContainsKey(usedCountKey)){
			usedCount = missionEventInfo[usedCountKey].AsInt;
		}

		Desc.SetText(subTableInfo["Desc"][slot].Value);

		// Icons beyond this slot's reward count are hidden.
		for (var i=0; i<RewardIcons.Length; ++i){
			if (i < subTableInfo["Rewards"][slot].Count) {
				RewardIcons[i].InitByRewardJSON(subTableInfo["Rewards"][slot][i]);
			} else {
				RewardIcons[i].SetActive(false);
			}
		}

		// The tier is finished once the claimed count reaches its target.
		var	completed   = usedCount >= targetCount;

		Completed.SetActive(completed);

		if (Progress != null) {
			Progress.fillAmount = completed ? 1 : 0;
		}

		Count.SetText("");

		ShortCutButton.SetActive( !completed && _subTableInfo["QuickMenuIndex"].Count > 0 && count < targetCount);

		// targetCount minus this value equals the previous tier's target, or 0 at slot 0.
		var	highLightCount = subTableInfo["Count"][slot].AsInt - (slot > 0 ? subTableInfo["Count"][slot - 1].AsInt : 0);

		// Exactly one of the two buttons is shown.
		ReceiveRewardButton.SetActive(!ShortCutButton.gameObject.activeSelf);
		// The reward can be claimed when the target is reached and usedCount sits exactly at the
		// previous tier; with Count [5,10] and slot 1, that needs count >= 10 and usedCount 5.
		ReceiveRewardButton.interactable = count >= targetCount && usedCount == targetCount - highLightCount;

		ReceiveRewardEffect.SetActive( count >= targetCount && usedCount == targetCount - highLightCount );
	}
}
