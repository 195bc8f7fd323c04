/*
 * Draws one inventory grid cell. SetData binds a product record and a click callback.
 * UpdateDisplayedItem redraws the icon, lock, equipped line and new-item alarm from that record.
 * InventoryPromotionMaterial only holds an id, an index and a count.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class InventoryPromotionMaterial {
	public string Id;
	public string Index;
	public int Count;

	public InventoryPromotionMaterial(string id, string index, int count) {
		Id = id;
		Index = index;
		Count = count;
	}
}

public class InventoryListItem : CustomLayoutItem, IDisplayedListItem {
	public CachedPropertyIcon CachedPropertyIcon;
	public ExtendButton Button;
	public Image SelectedImage;
	public Image AlarmImage;
	public Image EquippedLineImage;
	public AtlasRawImageAttacher LockImageAttacher;

	public InventoryPanel.ProductData ProductData;

	System.Action<InventoryListItem> _onClick;

	protected override void Awake() {
		base.Awake();
		// Subscribes once for the item's lifetime. The callback is read at click time, so calling
		// SetData again on a reused item needs no new subscription.
		Button.OnClickAsObservable().TakeUntilDestroy(this).Subscribe(_ => {
			if(_onClick != null) {
				_onClick(this);
			}
		}).AddTo(this);
	}

	public void SetData(InventoryPanel.ProductData productData, System.Action<InventoryListItem> onClick) {
		ProductData = productData;
		_onClick = onClick;

		SelectedImage.gameObject.SetActive(false);

		var productIndex = ProductData.InventoryData["Index"].Value;
		Button._guideTag = "em:" + productIndex;
	}

	public void UpdateDisplayedItem() {
		var productIndex = ProductData.InventoryData["Index"].Value;
		var productCount = ProductData.InventoryData["Count"].AsInt;
		// Level is optional in the record; a record without it is shown at level 0.
		var productLevel = ProductData.InventoryData.ContainsKey("Level") ?
			ProductData.InventoryData["Level"].AsInt : 0;
		CachedPropertyIcon.Init(ConstVar.GetProductTypeAsString(ProductData.ProductType),
			productIndex, productCount, productLevel, string.Empty, false);

		LockImageAttacher.SetActive(ProductData.Protected);
		EquippedLineImage.gameObject.SetActive(ProductData.Equipped);
		// The new-item mark appears only once: the id is removed from NewItemIdManager as soon as
		// it is shown, so the next redraw hides the alarm.
		bool enableAlarm = NewItemIdManager.Instance.Has((string)ProductData.InventoryData["Id"]);
		AlarmImage.gameObject.SetActive(enableAlarm);
		if(enableAlarm) {
			NewItemIdManager.Instance.Remove((string)ProductData.InventoryData["Id"]);
		}
	}
}
