/*
 * Shows one attendance-shop package, named by the index passed as popup data, and lets the player
 * buy it, claim its daily rewards and view its probability list. Awake wires the three buttons,
 * ApplyData stores the package index, and OnEnable does nothing until _isApplyDataComplete is set.
 * After that, OnEnable subscribes to the account's attendance-shop data so every change redraws
 * the popup through UpdateUI. UpdateUI joins the package's table row with the account's entry for
 * the same index. With no entry it shows the buy state; with an entry it shows the claim state and
 * fills the reward lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class AttendanceShopPopup : PopupBase
{
	public Image BackImage;
	public CustomText Desc;
	public CustomText LeftTime;
	public ExtendButton BuyButton;
	public CustomText Cost;
	public ExtendButton ReceiveRewardButton;
	public GameObject RewardableEffect;
	public Transform InstantRewardContainer;
	public AttendanceShopInstantRewardItem prefabAttendanceShopInstantRewardItem;
	public TileList TileList;
	public GameObject CoolingOffRuleContainer;
	public GameObject Prefab;
	public ExtendButton ShowProbabilityInfoPopupButton;

	/// <summary>
	/// Key into AttendanceShopPackageInfo used by every handler; stays empty until ApplyData runs.
	/// </summary>
	private string AttendanceShopPackageIndex = string.Empty;
	/// <summary>
	/// Set in OnEnable from the package's ProbabilityIndices and read later by the probability
	/// button handler.
	/// </summary>
	private SimpleJSON.JSONArray _jProbabilityIndices;

	protected override void Awake()
	{
		base.Awake();

		Prefab.SetActive(false);

		// 버튼 이벤트
		BuyButton.OnClickAsObservable().TakeUntilDestroy(this).Subscribe(_ =>
		{
			// For these accounts the purchase first goes through StoveHandler with the row's
			// ITEM_ID_STOVE, and the returned order_id is then sent with the buy request; other
			// accounts send an empty order id.
			if (MyAuthInfo.IsStoveAccountType())
			{
				SimpleJSON.JSONNode jAttendanceShopPackageInfo = TableUtils.Tables.AttendanceShopPackageInfo.Get(AttendanceShopPackageIndex);
				string id = (string)jAttendanceShopPackageInfo["ITEM_ID_STOVE"];
				MonoBehaviourSingleton<StoveHandler>.Instance.Purchase_AsObservable(id, MyEnum.ShopTypeForStovePurchase.Attendance, AttendanceShopPackageIndex, string.Empty).Subscribe(info =>
				{
					string orderId = (string)info["order_id"];
					MonoBehaviourSingleton<HTTPNetworkManager>.Instance.AttendanceShopBuy_AsObservable(AttendanceShopPackageIndex, orderId, false).Subscribe();
				});
			}
			else
			{
				MonoBehaviourSingleton<HTTPNetworkManager>.Instance.AttendanceShopBuy_AsObservable(AttendanceShopPackageIndex, string.Empty, false).Subscribe();
			}
		}).AddTo(this);

		ReceiveRewardButton.OnClickAsObservable().TakeUntilDestroy(this).Subscribe(_ => {
			// Handed to the rewards request; when it runs and the account's attendance-shop list
			// has no entries left, it shows the all-rewarded message.
			Action onAttendanceShopRewards = () => {
				// 모두 수령했는지 체크하여 모두 수령했으면 알림창
				if (0 >= MonoBehaviourSingleton<MyAccountInfo>.Instance.AttendanceShopData.Value.Count) MonoBehaviourSingleton<DialogManager>.Instance.CreateMessage("AttendanceShop_AllRewarded");
			};

			MonoBehaviourSingleton<HTTPNetworkManager>.Instance.AttendanceShopRewards_AsObservable(AttendanceShopPackageIndex, onAttendanceShopRewards).Subscribe(jData => {

			});
		}).AddTo(this);

		// The cooling-off rule block is visible only for the Korean world type.
		CoolingOffRuleContainer.SetActive(HTTPNetworkManager.WorldType == MyEnum.WorldType.Korean);

		ShowProbabilityInfoPopupButton.OnClickAsObservable().TakeUntilDestroy(this).Subscribe(_ =>
		{
			// Each probability index becomes one Data entry with an empty first argument.
			List<ProbabilityInfoPopup.Data> list = _jProbabilityIndices.Childs.Select(j => {
				return new ProbabilityInfoPopup.Data(string.Empty, j.Value);
			}).ToList();

			object[] param = new object[] {
				list
			};

			string title = Util.FormatTranslationString("ProbabilityPopupTitle", TableUtils.Tables.AttendanceShopPackageInfo.Get(AttendanceShopPackageIndex, Constants.Key.Name).Value);
			MonoBehaviourSingleton<DialogManager>.Instance.CreatePopup(Constants.UIPrefabPath.ProbabilityInfoPopup, title, param);
		}).AddTo(this);
	}

	protected override void ApplyData()
	{
		base.ApplyData();

		// The first popup data element must be the package index string.
		AttendanceShopPackageIndex = (string)_data[0];
	}

	private void OnEnable()
	{
		if (false == _isApplyDataComplete) return;

		// Update등으로 처리하기보다는 값 변경 시 OnNext되게 하여 처리합니다.
		MonoBehaviourSingleton<MyAccountInfo>.Instance.AttendanceShopData.TakeUntilDisable(this).Subscribe(_ => {
			UpdateUI();
		});

		var lastIndex = TableUtils.Tables.AttendanceShopPackageInfo.GetLastIndex();
		// If this package is not the table's last index, the player is asked to close it. The
		// message gets the last package's name, then this package's name. Confirming sends the
		// close request, which receives onCloseRewardPopup; that callback closes this popup and
		// opens one for the last index.
		if (AttendanceShopPackageIndex != lastIndex)
		{
			string package = (string)TableUtils.Tables.AttendanceShopPackageInfo.Get(lastIndex, Constants.Key.Name);
			string beforePackage = (string)TableUtils.Tables.AttendanceShopPackageInfo.Get(AttendanceShopPackageIndex, Constants.Key.Name);
			Action onCloseRewardPopup = () => {
				ClosePopup();
				MonoBehaviourSingleton<DialogManager>.Instance.CreatePopup(Constants.UIPrefabPath.AttendanceShopPopup, TableUtils.Tables.AttendanceShopPackageInfo.Get(lastIndex, Constants.Key.Name).Value, new object[] { lastIndex });
			};

			Action onMessageConfirm = () => MonoBehaviourSingleton<HTTPNetworkManager>.Instance.AttendanceShopClose_AsObservable(AttendanceShopPackageIndex, onCloseRewardPopup).Subscribe().AddTo(this);
			MonoBehaviourSingleton<DialogManager>.Instance.CreateMessageWithAction("AttendanceShop_Close", onMessageConfirm, null, new object[] { package, beforePackage });
		}

		var jPackage = TableUtils.Tables.AttendanceShopPackageInfo.Get(AttendanceShopPackageIndex);
		_jProbabilityIndices = jPackage["ProbabilityIndices"].AsArray;

		// The button appears only when the package lists probability indices and the
		// HideProbability unlock check returns true.
		if (_jProbabilityIndices.Count > 0 && MonoBehaviourSingleton<MenuConfigManager>.Instance.CheckUnlockCondition(Constants.Param.HideProbability, false))
		{
			ShowProbabilityInfoPopupButton.SetActive(true);
		}
		else
		{
			ShowProbabilityInfoPopupButton.SetActive(false);
		}
	}

	private void UpdateUI()
	{
		SimpleJSON.JSONNode jPackage = TableUtils.Tables.AttendanceShopPackageInfo.Get(AttendanceShopPackageIndex);
		SimpleJSON.JSONNode jAccountAttendanceShopData = null;
		// Linear search for the account entry whose Index matches; null means the package is not
		// owned, and both day counts then stay 0.
		foreach (SimpleJSON.JSONNode j in MonoBehaviourSingleton<MyAccountInfo>.Instance.AttendanceShopData.Value.AsArray) if (j["Index"].Value == AttendanceShopPackageIndex) { jAccountAttendanceShopData = j; break; }
		int usedAttendanceDay = jAccountAttendanceShopData == null ? 0 : jAccountAttendanceShopData["UsedAttendanceDay"].AsInt;
		int attendanceDay = jAccountAttendanceShopData == null ? 0 : jAccountAttendanceShopData["AttendanceDay"].AsInt;
		// A claim is available while attendance is ahead of claims, e.g. AttendanceDay 3 and
		// UsedAttendanceDay 2 give true.
		bool bAttendanceRewardable = attendanceDay > usedAttendanceDay;

		// 배경 이미지
		string imagePath = ResourceManager.GetAttendanceShopImagePath(jPackage[Constants.Key.ImageName].Value);
		MonoBehaviourSingleton<ResourceManager>.Instance.LoadSprite(imagePath, BackImage);

		// 설명
		Desc.SetText(jPackage[Constants.Key.Description].Value);

		// BUY 버튼
		if (null == jAccountAttendanceShopData)
		{
			Cost.SetText(TableUtils.Tables.AttendanceShopPackageInfo.GetCostString(AttendanceShopPackageIndex));
			LeftTime.SetActive(false);
			ReceiveRewardButton.SetActive(false);
			BuyButton.SetActive(true);
		}
		else
		{
			LeftTime.SetText("{AttendanceShop_LeftTime_NextReward}", CMDateTime.GetLeftTimeString_ToDailyResetTime_ByAttendanceDay());
			LeftTime.SetActive(true);
			ReceiveRewardButton.SetActive(true);
			ReceiveRewardButton.interactable = bAttendanceRewardable;
			RewardableEffect.SetActive(bAttendanceRewardable);
			BuyButton.SetActive(false);
		}

		// 구매시 받은 즉시 아이템 목록
		InstantRewardContainer.DestroyAllChildren();
		foreach (SimpleJSON.JSONNode _jInstantReward in jPackage["InstantRewards"].AsArray)
		{
			AttendanceShopInstantRewardItem item = Instantiate(prefabAttendanceShopInstantRewardItem, InstantRewardContainer);
			item.Init(_jInstantReward, null != jAccountAttendanceShopData);
		}

		// 출석기간별 보상 목록
		TileList.Init();
		TileList.Clear();
		// i is the 1-based day number, and the tile index is i - 1.
		int i = 1;
		foreach (SimpleJSON.JSONNode _jReward in jPackage["AttendanceRewards"].AsArray)
		{
			var item = TileList.GetItem<AttendanceShopItem>(i - 1, true);
			bool bAccepted = i <= usedAttendanceDay;
			// Only the day right after the last claimed one can be claimed, and only once it has
			// been reached; e.g. with used 2 and attendance 4, days 1 and 2 are accepted, day 3 is
			// acceptable and day 4 is neither.
			bool bAcceptable = !bAccepted && i <= attendanceDay && i == usedAttendanceDay + 1;
			// Only the first element of each day's reward array is shown.
			item.Init(i, attendanceDay, _jReward[0], bAccepted, bAcceptable);
			++i;
		}
		TileList.UpdateLayout();
	}
}
