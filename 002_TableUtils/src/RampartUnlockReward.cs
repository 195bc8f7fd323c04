/*
 * Shows progress toward the next difficulty-unlock reward and lets the player view or claim it.
 * SetData walks the unlock reward table to find the milestone after the last claimed level and
 * stores it in _curUnlockedDifficultyLevel. The button handlers wired in Awake send or display
 * that field, so SetData must run first.
 */
using System;
using UnityEngine;
using SimpleJSON;
using UniRx;
using UnityEngine.UI;

public class RampartUnlockReward : MonoBehaviour {
	public PropertyIcon ProductIcon;

	public Image CanReceiveGaugeImage;

	public Image CannotReceiveGaugeImage;

	public Image AllClearImage;

	public CustomText GaugeText;

	public ExtendButton ShowRewardPopupButton;

	public ExtendButton ReceiveRewardsButton;

	/// <summary>
	/// Milestone level chosen by SetData; stays 0 when no table entry brackets the used level.
	/// </summary>
	int _curUnlockedDifficultyLevel;

	void Awake() {
		ShowRewardPopupButton.OnClickAsObservable().TakeUntilDestroy(this).Subscribe(_ => {
			PopupWindow.PopupCreateData popupData = new PopupWindow.PopupCreateData(MyEnum.POPUPWINDOW_CLOSETYPE.CLOSE_BUTTON);
			popupData._closeType = MyEnum.POPUPWINDOW_CLOSETYPE.CLOSE_BUTTON;
			MonoBehaviourSingleton<DialogManager>.Instance.CreatePopup("RampartUnlockRewardListPopup", "{RampartFirstCompleteRewardList}", new object[] {
				_curUnlockedDifficultyLevel
			}, popupData);
		});

		// Claims the current milestone on the server; on success shows the reward popup and
		// forwards the response's ChangedData to the RampartPanel singleton.
		ReceiveRewardsButton.OnClickAsObservable().TakeUntilDestroy(this).Subscribe(_ => {
			JSONNode sendJson = new JSONClass();
			sendJson["UnlockedDifficultyLevel"] = _curUnlockedDifficultyLevel;

			MonoBehaviourSingleton<HTTPNetworkManager>.Instance.Request("/rampart/unlock-rewards/receive", BestHTTP.HTTPMethods.Post, sendJson)
			.Subscribe(jData => {
				DialogManager.CreateCommonRewardPopup("{RampartFirstCompleteReward}", string.Empty, jData, true, MyEnum.GetBySomeWhereType.RampartRewards.ToString());
				MonoBehaviourSingleton<RampartPanel>.Instance.OnChangedData(jData["ChangedData"]);
			}, MonoBehaviourSingleton<HTTPNetworkManager>.Instance.ProcessRequestError);
		});
	}

	public void SetData(JSONNode jRampartData) {
		int unlockedDifficultyLevel = jRampartData["UnlockedDifficultyLevel"].AsInt;
		int usedUnlockedDifficultyLevel = jRampartData["UsedUnlockedDifficultyLevel"].AsInt;
		
		_curUnlockedDifficultyLevel = 0;
		int prevUnlockedDifficultyLevel = 0;
		int difficultyLevel = 0;

		JSONNode jRewardInfo = null;
		JSONNode jUnlockRewardInfo = JSONManager.GetSJObject("RampartUnlockRewardInfo");
		// Entries are read in index order as ascending thresholds, with difficultyLevel holding
		// the previous threshold (starting at 0). When the used level equals a threshold, two
		// entries match and the later one wins. For example, thresholds 5, 10, 15 with used 5 give
		// prev 5 and cur 10.
		for (int i = 0; i < jUnlockRewardInfo.Count; i++) {
			JSONNode jInfo = jUnlockRewardInfo.GetValueByIndex(i);

			int nextDifficultyLevel = jInfo["DifficultyLevel"].AsInt;

			if (difficultyLevel <= usedUnlockedDifficultyLevel && usedUnlockedDifficultyLevel <= nextDifficultyLevel) {
				prevUnlockedDifficultyLevel = difficultyLevel;
				_curUnlockedDifficultyLevel = nextDifficultyLevel;

				jRewardInfo = jInfo;
			}

			difficultyLevel = nextDifficultyLevel;
		}

		// Claimable once the milestone is reached but not yet claimed.
		bool isReceivable = (unlockedDifficultyLevel >= _curUnlockedDifficultyLevel && usedUnlockedDifficultyLevel < _curUnlockedDifficultyLevel);

		Image fillImage = null;

		if (isReceivable) {
			CanReceiveGaugeImage.SetActive(true);
			CannotReceiveGaugeImage.SetActive(false);

			fillImage = CanReceiveGaugeImage;
		} else {
			CanReceiveGaugeImage.SetActive(false);
			CannotReceiveGaugeImage.SetActive(true);

			fillImage = CannotReceiveGaugeImage;
		}

		// Fill shows progress within the band and is capped at 1. For example, prev 5, cur 10 and
		// unlocked 8 give 3/5 = 0.6. When nothing matched, both levels are 0 and the denominator
		// is forced to 1.
		int denominator = _curUnlockedDifficultyLevel - prevUnlockedDifficultyLevel;
		if (denominator == 0) {
			denominator = 1;
		}

		int fillAmount = unlockedDifficultyLevel - prevUnlockedDifficultyLevel;
		fillImage.fillAmount = Mathf.Min(1f, (float)fillAmount / denominator);

		GaugeText.text = string.Format("{0}/{1}", unlockedDifficultyLevel, _curUnlockedDifficultyLevel);
		
		ShowRewardPopupButton.SetActive(!isReceivable);
		ReceiveRewardsButton.SetActive(isReceivable);

		// After the loop, difficultyLevel is the last threshold, so all clear means every
		// milestone is claimed and the reward icon is hidden.
		bool isAllClear = (difficultyLevel <= usedUnlockedDifficultyLevel);

		AllClearImage.SetActive(isAllClear);
		ProductIcon.SetActive(!isAllClear);
		if (!isAllClear) {
			ProductIcon.InitByRewardJSON(jRewardInfo["Rewards"][0]);
		}
	}
}
