/*
 * Monthly package shop popup for three fixed packages. Awake fills each container from the
 * MonthlyShopPackageInfo table and wires its buy, reserve and receive buttons to server calls.
 * Stove accounts go through a Stove purchase first and then report the order id. Each
 * MonthlyShopInfo emission restarts a one-second timer. On each tick, UpdateUI recomputes every
 * container from the first PackagePurchases and ReservedPackagePurchases entries and updates
 * _canBuy. When a daily reset time passes, the timer stops and shop info is requested again.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;
using UniRx;
using System.Linq;
using TableUtils;

public class MonthlyShopPopup : PopupBase
{
	/// <summary>
	/// Serializable so the inspector can fill it. MonthlyShopIndex is hidden there because Awake
	/// assigns it.
	/// </summary>
	[Serializable]
	public struct PackageContainer_
	{
		[HideInInspector]
		public string MonthlyShopIndex;
		public CustomText PackageName;
		public CustomText Cost;
		public CustomText LeftRewardCount;
		public ExtendButton BuyButton;
		public ExtendButton ReceiveRewardButton;
		public GameObject LeftTimeForNextRewardContainer;
		public CustomText LeftTimeForNextReward;
		public ReserveContainer_ ReserveContainer;
	}

	[Serializable]
	public struct ReserveContainer_
	{
		public GameObject ThisObject;
		public GameObject ReserveRewardTextContainer;
		public ExtendButton ReserveButton;
		public GameObject ReservedTitle;
		public GameObject LeftTimeTitle;
		public CustomText LeftTimeForReserve;
		public CustomText LeftReservedRewardCount;
		public CustomText Cost;
	}

	//Prefab
	public PackageContainer_[] PackageContainer;
	public GameObject CoolingOffRuleContainer;

	/// <summary>
	/// Stays false until a timer tick sets it. While false, the buy click shows a not-available
	/// message instead of buying.
	/// </summary>
	private bool _canBuy;
	/// <summary>
	/// Holds only the current timer subscription, so clearing it stops the ticking.
	/// </summary>
	private CompositeDisposable _intervalDisposable = new CompositeDisposable();


	//Get in derived class
	protected override void ApplyData()
	{
	}


	protected override void Awake()
	{
		base.Awake();

        // The cooling-off rule is shown only for the Korean world type.
        CoolingOffRuleContainer.SetActive(HTTPNetworkManager.WorldType == MyEnum.WorldType.Korean);


		// The container arrives as a struct copy. Its fields are object references, so the
		// subscriptions still act on the real UI objects.
		Action<PackageContainer_, string> initPackageContainer = (packageContainer, monthlyShopPackageIndex) =>	{
			var monthlyShopCsvInfo = TableUtils.Tables.MonthlyShopPackageInfo.Get(monthlyShopPackageIndex);
			var daily_RewardsCnt = monthlyShopCsvInfo["DailyRewards"][0]["Count"].AsInt;
			var cnt = monthlyShopCsvInfo["Count"].AsInt;

			packageContainer.PackageName.SetText(monthlyShopCsvInfo["Name"].Value);
			packageContainer.Cost.SetText(TableUtils.Tables.MonthlyShopPackageInfo.GetCostString(monthlyShopPackageIndex));
			packageContainer.ReserveContainer.Cost.SetText(TableUtils.Tables.MonthlyShopPackageInfo.GetCostString(monthlyShopPackageIndex));
			// The reserve section starts visible only for packages with ReserveRewards; UpdateUI
			// then overrides it on every tick.
			packageContainer.ReserveContainer.ThisObject.SetActive(monthlyShopCsvInfo["ReserveRewards"].Count > 0);


			packageContainer.BuyButton.OnClickAsObservable().TakeUntilDestroy(this).Subscribe(_ =>	{
				if (_canBuy == false)
				{
					MonoBehaviourSingleton<DialogManager>.Instance.CreateMessage("NotAvailableCashPackageShopProduct");
					return;
				}
				// Stove accounts buy through StoveHandler and then send the returned order_id to
				// the server. Other accounts call the server directly with an empty order id.
				if (MyAuthInfo.IsStoveAccountType() == true)
				{
					//STOVE
					var storeItemId = (string)monthlyShopCsvInfo["ITEM_ID_STOVE"];

					MonoBehaviourSingleton<StoveHandler>.Instance.Purchase_AsObservable(storeItemId, 
						MyEnum.ShopTypeForStovePurchase.MonthlyBuy, monthlyShopPackageIndex, string.Empty)
						.Subscribe(info =>	{
							string orderId = (string)info["order_id"];
							//Try to notify to server
							MonoBehaviourSingleton<HTTPNetworkManager>.Instance.MonthlyShopBuy_AsObservable(monthlyShopPackageIndex, orderId).Subscribe(_result => {});
						});		// END : Purchase 
				}
				else
				{
					//PB
					MonoBehaviourSingleton<HTTPNetworkManager>.Instance.MonthlyShopBuy_AsObservable(monthlyShopPackageIndex, string.Empty).Subscribe(packageData => {});
				}
			});		// END : OnClick Buy



			// Reserving follows the same two-path flow, using the MonthlyReserve purchase type and
			// the reserve endpoint.
			packageContainer.ReserveContainer.ReserveButton.OnClickAsObservable().TakeUntilDestroy(this).Subscribe(_ =>	{

				if (MyAuthInfo.IsStoveAccountType() == true)
				{
					//STOVE
					var storeItemId = (string)monthlyShopCsvInfo["ITEM_ID_STOVE"];

					MonoBehaviourSingleton<StoveHandler>.Instance.Purchase_AsObservable(storeItemId, 
						MyEnum.ShopTypeForStovePurchase.MonthlyReserve, monthlyShopPackageIndex, string.Empty)
						.Subscribe(info =>	{
							string orderId = (string)info["order_id"];
							//Try to notify to server
							MonoBehaviourSingleton<HTTPNetworkManager>.Instance.MonthlyShopReserve_AsObservable(monthlyShopPackageIndex, orderId).Subscribe(_result => {});
						});		// END : Purchase 
				}
				else
				{
					//PB
					MonoBehaviourSingleton<HTTPNetworkManager>.Instance.MonthlyShopReserve_AsObservable(monthlyShopPackageIndex, string.Empty).Subscribe(packageData => {});
				}
			});		// END : OnClick Reserve


			packageContainer.ReceiveRewardButton.OnClickAsObservable().TakeUntilDestroy(this).Subscribe(_ =>	{
				MonoBehaviourSingleton<HTTPNetworkManager>.Instance.MonthlyShopRewards_AsObservable(monthlyShopPackageIndex).Subscribe(packageData => {});
			});
		};	// END : Action - InitPackageContainer


		//Init UI
		initPackageContainer.Invoke(PackageContainer[0], "MagicGemPackage");
		// The index is written into the array element itself because the lambda only received a
		// copy. UpdateUI reads MonthlyShopIndex from the array.
		PackageContainer[0].MonthlyShopIndex = "MagicGemPackage";
		initPackageContainer.Invoke(PackageContainer[1], "StaminaPackage");
		PackageContainer[1].MonthlyShopIndex = "StaminaPackage";
		initPackageContainer.Invoke(PackageContainer[2], "MonthlyPackge_3");
		PackageContainer[2].MonthlyShopIndex = "MonthlyPackge_3";


		//Update UI
		MonoBehaviourSingleton<MyAccountInfo>.Instance.MonthlyShopInfo.TakeUntilDestroy(this).Subscribe (_ => {
			// Every MonthlyShopInfo emission, including the first, restarts the timer from
			// scratch.
			IntervalSubscribe();
		});
	}
		

	void OnDestroy()
	{
		// Stops the running timer when the popup is destroyed.
		_intervalDisposable.Dispose();
	}


	void IntervalSubscribe()
	{
		// Clearing first keeps only one timer running. _canBuy stays false until the first tick
		// decides it.
		_intervalDisposable.Clear();
		_canBuy = false;

		//Update interval
		Observable.Interval(TimeSpan.FromSeconds(1)).StartWith(-1L).TakeUntilDestroy(this).Subscribe(_ => {
			//Update UI
			bool needToRefresh = false;
			// StartWith makes the first tick run at once instead of after one second. boughtAny is
			// set by any container that matches the current purchase.
			bool boughtAny = false;

			//Init all containers
			for (int i = 0; i < PackageContainer.Length; i++)
			{
				bool refreshNeed = UpdateUI(PackageContainer[i], ref boughtAny);

				if (refreshNeed == true && needToRefresh == false)
					needToRefresh = true;
			}

			// Example: an active MagicGemPackage that has not passed its reset gives
			// boughtAny=true and needToRefresh=false, so _canBuy remains false.
			if (needToRefresh == true || boughtAny == false)
				_canBuy = true;

			//Reload shop info from server when a package needs refresh
			if (needToRefresh == true)
			{
				// The timer stops before the refetch. It restarts only when MonthlyShopInfo emits
				// again through the subscription in Awake.
				_intervalDisposable.Clear();
				MonoBehaviourSingleton<HTTPNetworkManager>.Instance.GetMonthlyShopInfo_AsObservable().Subscribe (info => {});
			}
		}).AddTo(_intervalDisposable);
	}


	/// <summary>
	/// Returns true when this container's daily reset time has passed. It sets boughtAny when this
	/// container is the current purchase. Only the first entry of each purchase array is checked.
	/// </summary>
	private bool UpdateUI(PackageContainer_ packageContainer, ref bool boughtAny)
	{
		//Need to refresh container
		bool needToRefresh = false;

		string monthlyShopIndex = packageContainer.MonthlyShopIndex;
		//MonthlyShopInfo = { "PackagePurchases" = [ { "Index", "StartAt", "EndAt" } ] }
		JSONNode monthlyShopInfo = MonoBehaviourSingleton<MyAccountInfo>.Instance.MonthlyShopInfo.Value;
		// FirstOrDefault yields null for an empty array, which routes to the no-purchase branch.
		JSONNode packagePurchasesInfo = monthlyShopInfo["PackagePurchases"].AsArray.Childs.FirstOrDefault();
		JSONNode reservedPackagePurchaseInfo = monthlyShopInfo["ReservedPackagePurchases"].AsArray.Childs.FirstOrDefault();

		//Check bought any
		if (packagePurchasesInfo != null)
		{
			//The bought shop
			if (packagePurchasesInfo["Index"].Value == monthlyShopIndex)
			{
				boughtAny = true;
				bool canReceiveTodayReward = (packagePurchasesInfo["DailyReward"].Value == "Enabled");
				string endAtString = packagePurchasesInfo["EndAt"].Value;
				var leftDateTimeFromEndAt = TimeManager.GetLeftServerTimeTo(endAtString);
				// The cast truncates. Example: 2.7 days left gives 2, and an unclaimed reward for
				// today adds 1, giving 3.
				int leftDaysFromEndAt_rounded = (int)leftDateTimeFromEndAt.TotalDays;

				if (canReceiveTodayReward == true)
					++leftDaysFromEndAt_rounded;	//Add 1 because it includes today contents

				//Passed
				if (leftDaysFromEndAt_rounded <= 0)
				{
					packageContainer.BuyButton.SetActive(true);
					packageContainer.ReceiveRewardButton.SetActive(false);		//EndAt is included today, so should not given any contents.
					packageContainer.LeftTimeForNextRewardContainer.SetActive(false);
					packageContainer.LeftRewardCount.SetText(string.Empty);
				}
				//In progress
				else
				{
					//Show ReceiveRewardButton if daily reward is already exists
					packageContainer.BuyButton.SetActive(false);
					// A claimable reward shows the receive button; otherwise the countdown to the
					// next reward is shown.
					packageContainer.ReceiveRewardButton.SetActive(canReceiveTodayReward);
					packageContainer.LeftTimeForNextRewardContainer.SetActive(canReceiveTodayReward == false);

					if (canReceiveTodayReward == true)
					{
						packageContainer.LeftRewardCount.SetText(string.Empty);
					}
					else
					{
						var packageInfo = Tables.MonthlyShopPackageInfo.Get(monthlyShopIndex);
						int pkg_Daily_RewardsCnt = packageInfo["Count"].AsInt;
						// Prints the days left from above together with the table's Count.
						packageContainer.LeftRewardCount.SetText("{MonthlyShop_LeftRewardCount}", leftDaysFromEndAt_rounded, pkg_Daily_RewardsCnt);
					}


					//Keep to refresh UI if not receive today reward
					if (canReceiveTodayReward == false)
					{
						//Duration to today 23:59:59
						var nowDate = TimeManager.GetServerNow();
						// Counts down to 23:59:59 of the current server day. Once that passes,
						// leftTime is negative and a refresh is requested.
						var nextDate = new DateTime(nowDate.Year, nowDate.Month, nowDate.Day, 23, 59, 59);
						var leftTime = TimeManager.GetLeftServerTimeTo(nextDate);
						packageContainer.LeftTimeForNextReward.SetText(TimeManager.GetLeftTimeInFormat(leftTime));
						if (leftTime.TotalSeconds < 0)
							needToRefresh = true;
					}
				}
			}
			//Other package or free
			else
			{
				packageContainer.BuyButton.SetActive(true);
				packageContainer.ReceiveRewardButton.SetActive(false);
				packageContainer.LeftTimeForNextRewardContainer.SetActive(false);
				packageContainer.LeftRewardCount.SetText(string.Empty);
			}


			//Reserve
			if (reservedPackagePurchaseInfo != null && reservedPackagePurchaseInfo["Index"].Value == monthlyShopIndex)
			{
				// This package is the reserved one: the reserve button and its reward text are
				// hidden.
				packageContainer.ReserveContainer.ThisObject.SetActive(true);
				packageContainer.ReserveContainer.ReserveRewardTextContainer.SetActive(false);
				packageContainer.ReserveContainer.ReserveButton.SetActive(false);

				if (packagePurchasesInfo != null)
				{
					//NOW + LeftDaysFromNow = Server
					string endAtString = packagePurchasesInfo["EndAt"].Value;
					var leftDateTimeFromEndAt = TimeManager.GetLeftServerTimeTo(endAtString);
					int leftDaysFromEndAt_rounded = (int)leftDateTimeFromEndAt.TotalDays;
					// Moves the date forward by the whole days left. Example: 2.7 days left gives
					// today+2, and the countdown runs to 23:59:59 on that day.
					var nowDate = TimeManager.GetServerNow().AddDays(leftDaysFromEndAt_rounded);

					var leftDateTimeFromReserve = new DateTime(nowDate.Year, nowDate.Month, nowDate.Day, 23, 59, 59);										//Duration to the EndAt               
					var leftTimeFromReserve = TimeManager.GetLeftServerTimeTo(leftDateTimeFromReserve);
					packageContainer.ReserveContainer.LeftTimeTitle.SetActive(true);
					packageContainer.ReserveContainer.LeftTimeForReserve.SetText(TimeManager.GetLeftTimeInFormat(leftTimeFromReserve));
				}
				else
				{
					packageContainer.ReserveContainer.LeftTimeForReserve.SetText(string.Empty);
				}

				packageContainer.ReserveContainer.ReservedTitle.SetActive(true);
				var packageCsvInfo = Tables.MonthlyShopPackageInfo.Get(monthlyShopIndex);
				int pkg_Daily_RewardsCnt = packageCsvInfo["Count"].AsInt;
				// A reserved package has not started, so the full Count is shown for both values.
				packageContainer.ReserveContainer.LeftReservedRewardCount.SetText("{MonthlyShop_LeftRewardCount}",pkg_Daily_RewardsCnt, pkg_Daily_RewardsCnt);
			}
			//Other package or free
			else if (reservedPackagePurchaseInfo != null && reservedPackagePurchaseInfo["Index"].Value != monthlyShopIndex)
			{
				// Another package holds the reservation, so this container's reserve section is
				// hidden.
				packageContainer.ReserveContainer.ThisObject.SetActive(false);
			//No reserve have
			}
			else
			{
				// No reservation exists, so the reserve button and reward text are offered.
				packageContainer.ReserveContainer.ThisObject.SetActive(true);
				packageContainer.ReserveContainer.ReserveRewardTextContainer.SetActive(true);
				packageContainer.ReserveContainer.ReserveButton.SetActive(true);
				packageContainer.ReserveContainer.ReservedTitle.SetActive(false);
				packageContainer.ReserveContainer.LeftTimeTitle.SetActive(false);
				packageContainer.ReserveContainer.LeftTimeForReserve.SetText(string.Empty);
				packageContainer.ReserveContainer.LeftReservedRewardCount.SetText(string.Empty);
			}
		}
		else
		{
			// With no purchase, only buying is possible. The reserve section is hidden because the
			// reserve branches are checked only inside the purchase branch.
			packageContainer.BuyButton.SetActive(true);
			packageContainer.ReceiveRewardButton.SetActive(false);
			packageContainer.LeftTimeForNextRewardContainer.SetActive(false);
			packageContainer.LeftRewardCount.SetText(string.Empty);
			packageContainer.ReserveContainer.ThisObject.SetActive(false);
		}

		return needToRefresh;
	}
};
