/*
 * Registers store products with Unity IAP and, once the store is ready, writes each product's
 * localized currency, price and price text into the market item nodes returned by
 * StoveHandler.GetAllMarketItemInfos. Init builds the product catalog from that item list and
 * starts initialization. The OnInitialized callback then matches store products to items by
 * market_item_id.
 */
using SimpleJSON;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;

public class MyIAPManager : MonoBehaviourSingleton<MyIAPManager>, IStoreListener
{
    private IStoreController controller;
    private IExtensionProvider extensions;

    protected override void Awake()
    {
        base.Awake();
    }

    public void Init()
    {
        ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        JSONNode marketItemInfos = StoveHandler.GetAllMarketItemInfos();

        marketItemInfos.AsArray.GetAsList().ForEach((marketItemInfo) =>
        {
            // Items whose market_id is APPLE_APP_STORE get no product here, so they also receive
            // no price fields later.
            if (marketItemInfo["market_id"].Value != "APPLE_APP_STORE")
            {
                builder.AddProduct(marketItemInfo["market_item_id"], ProductType.Consumable);
            }
        });

        UnityPurchasing.Initialize(this, builder);
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        Debug.Log("UnityIAP initialized");
        this.controller = controller;
        this.extensions = extensions;

        JSONNode marketItemInfos = StoveHandler.GetAllMarketItemInfos();
        List<JSONNode> items = marketItemInfos.AsArray.GetAsList();

        foreach (Product product in controller.products.all)
        {
            // Find returns null when no item has this id, and such products are left alone.
            var info = items.Find((item) => item["market_item_id"].Value == product.definition.id);
            if (info != null)
            {
                info["currency"] = product.metadata.isoCurrencyCode;
                info["price"] = product.metadata.localizedPrice.ToString();
                info["CostString"] = product.metadata.localizedPriceString;

                // Outside the live service the display price gets a "(G)" suffix, e.g. "$0.99"
                // becomes "$0.99(G)".
                if (!GlobalVariable.LiveService)
                    info["CostString"] = info["CostString"].Value + "(G)";
            }
        }
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.Log("UnityIAP initialize failed");
        Debug.Log(error);
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        // Returning Complete tells Unity IAP the purchase is finished; nothing here grants items
        // or checks receipts.
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product i, PurchaseFailureReason p)
    {
    }
}
