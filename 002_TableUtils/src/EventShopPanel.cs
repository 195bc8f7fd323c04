/*
 * Builds an event shop's description, image and product grid from table data and the account's
 * purchase counts, and keeps a countdown and a blocking overlay in step with the event's time
 * state. Init stores the shop index and time state, builds the list once and starts a one-second
 * timer. While enabled, each later change to the account's event purchases rebuilds the whole
 * list. Buy-button subscriptions live in a shared disposable that is cleared on each rebuild and
 * on disable.
 */
using System;
using System.Collections.Generic;
using TableUtils;
using SimpleJSON;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class EventShopPanel : MonoBehaviourSingleton<EventShopPanel>
{
	public CustomText DescText;
	public CustomText LeftTimeText;
	public Image EventShopImage;
	public GridLayoutGroup NormalShopListGridLayoutGroup;
	public CustomLayoutManager NormalShopListCustomLayoutManager;
	public GameObject BlockContainer;

	private string _eventShopIndex;
	private TimeEventState _timeEventState;

	/// <summary>
	/// Holds only the buy-button click subscriptions from the current list build, so a rebuild can
	/// drop them without touching the timer or purchase subscriptions.
	/// </summary>
	private CompositeDisposable _disposable = new CompositeDisposable();

	protected override void Awake()
	{
		base.Awake();
	}

	private void OnEnable()
	{
		// shop list 대기 용 refresh
		MonoBehaviourSingleton<MyAccountInfo>.Instance.AllEventShopPurchases
			.Skip(1)
			.TakeUntilDisable(this)
			.Subscribe(_ =>
			{
				// Skip(1) drops the first emission, so only later purchase changes rebuild the
				// list; the first build comes from Init.
				UpdateUI();
			});
	}

	private void OnDisable()
	{
		_disposable.Clear();
	}

	public void Init(string eventShopIndex, TimeEventState timeEventState)
	{
		_eventShopIndex = eventShopIndex;
		_timeEventState = timeEventState;

		UpdateUI();
		// StartWith(-1) fires one update at once, so the countdown appears before the first second
		// passes.
		Observable.Interval(TimeSpan.FromSeconds(1))
			.StartWith(-1)
			.TakeUntilDisable(this)
			.Subscribe(_ =>
			{
				UpdateLeftTime();
			})
			.AddTo(this);
	}

	private void UpdateUI()
	{
		JSONNode eventShopInfo = Tables.EventShopInfo.Get(_eventShopIndex);
		DescText.text = eventShopInfo["Description"].Value;

		string imageName = eventShopInfo["ImageName"].Value;
		string imagePath = ResourceManager.GetEventShopImagePath(imageName);
		MonoBehaviourSingleton<ResourceManager>.Instance.LoadSprite(imagePath, EventShopImage, MyEnum.RESOURCE_GROUP.USE_INSTANT);

		List<JSONNode> eventProductInfos = Tables.EventShopProductInfo.GetEventShopProductInfosBy(_eventShopIndex);
		// Old click subscriptions are cleared before items are released and reused, so one click
		// never opens several confirm popups.
		_disposable.Clear();
		NormalShopListCustomLayoutManager.ReleaseAll();
		// Products fill two rows with at least three columns: 5 products give ceil(2.5) = 3
		// columns, and 8 give 4.
		NormalShopListGridLayoutGroup.constraintCount = Mathf.Max(3, Mathf.CeilToInt(eventProductInfos.Count / (float)2));
		for (int i = 0; i < eventProductInfos.Count; i++)
		{
			JSONNode eventShopProductInfo = eventProductInfos[i];
			string eventShopProductIndex = eventShopProductInfo["Index"].Value;

			MyEnum.PurchaseLimitType purchaseLimitType = Tables.EventShopProductInfo.GetPurchaseLimitType(eventShopProductIndex);

			string limitTypeString = ConstVar.PurchaseLimitTypeAsString[(int)purchaseLimitType];
			// The limit type's string names the product field that holds its limit count.
			int limitCount = eventShopProductInfo[limitTypeString].AsInt;

			// Stays 0 when the account has no record for this shop or product.
			int usedCount = 0;
			if (MonoBehaviourSingleton<MyAccountInfo>.Instance.AllEventShopPurchases.Value.ContainsKey(_eventShopIndex))
			{
				Dictionary<string, JSONNode> productDict = MonoBehaviourSingleton<MyAccountInfo>.Instance.AllEventShopPurchases.Value[_eventShopIndex];
				if (productDict.ContainsKey(eventShopProductIndex))
				{
					usedCount = productDict[eventShopProductIndex][ConstVar.PurchaseCountTypeAsString[(int)purchaseLimitType]].AsInt;
				}
			}

			EventShopListItem eventShopListItem = NormalShopListCustomLayoutManager.Get<EventShopListItem>(true);
			eventShopListItem.Init(eventShopProductInfo, string.Empty);
			eventShopListItem.SetPurchaseLimit(eventShopProductInfo, purchaseLimitType, limitCount, usedCount);
			eventShopListItem.SetSaleType(eventShopProductInfo["SaleType"].Value);

			eventShopListItem.BuyButton.OnClickAsObservable()
				.TakeUntilDisable(this)
				.Subscribe(_ =>
				{
					DialogManager.CreateBuyShopProductConfirmPopup("{ConfirmBuyShopProductTitle}",
						new object[]
						{
							MyEnum.ShopTypeForConfirmPopup.Event,
							"{ConfirmBuyShopProduct}",
							eventShopProductIndex,
							null, null, null, null
						},
						null);
				})
				.AddTo(_disposable)
				.AddTo(this);
		}
	}

	private void UpdateLeftTime()
	{
		TimeEventState timeEventState = Util.GetTimeEventState(_timeEventState.TimeEventData);
		if (timeEventState.TimeEventStateType == MyEnum.TimeEventStateType.TimeLimitedActive)
		{
			LeftTimeText.text = TimeManager.GetLeftTimeInFormat(timeEventState.LeftTime, false);
			LeftTimeText.SetActive(true);
		}
		else
		{
			LeftTimeText.SetActive(false);
		}

		// The overlay covers the shop whenever the freshly computed state is not active, whatever
		// its type.
		BlockContainer.SetActive(!Util.IsTimeEventActive(timeEventState));
	}
}
