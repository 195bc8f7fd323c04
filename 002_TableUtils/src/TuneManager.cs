/*
 * Reports app sessions, logins and purchases to the Tune SDK. The singleton instance calls
 * Tune.Init with its advertiser ID and conversion key in Awake and measures a session right away.
 * It measures another session each time the app resumes from pause. The static handlers go
 * straight to the SDK without the instance: each one reads the Stove member number from the last
 * login result, sets it as the Tune user id, and then measures its event.
 */
using SimpleJSON;
using TuneSDK;

public class TuneManager : MonoBehaviourSingleton<TuneManager>
{
    private string TUNE_ADVERTISER_ID = "YOUR_TUNE_ADVERTISER_ID";
    private string TUNE_CONVERSION_KEY = "YOUR_TUNE_CONVERSION_KEY";

    protected override bool DontDestroy
    {
        get { return true; }
    }

    override protected void Awake()
    {
        base.Awake();

        Tune.Init(TUNE_ADVERTISER_ID, TUNE_CONVERSION_KEY);
        Tune.MeasureSession(); 
    }

    void OnApplicationPause(bool pauseStatus)
    {
        // A false pauseStatus means the app is coming back to the foreground, so each resume
        // counts as a new session.
        if (pauseStatus == false)
        { 
            Tune.MeasureSession();
        }
    }

    public static void OnStoveLoginSucceeded()
    {
        string stoveUserIdx = StoveHandler.LastLoginInfo["login_info"]["member_no"].Value;

        Tune.SetUserId(stoveUserIdx);

        Tune.MeasureEvent("login");
    }

    public static void OnPurchased(string orderID, JSONNode stoveMarketItemInfo)
    {
        // The user id is set again before every purchase, as it is on login, so this event carries
        // the current member number.
        string stoveUserIdx = StoveHandler.LastLoginInfo["login_info"]["member_no"].Value;

        Tune.SetUserId(stoveUserIdx);

        string item_id = stoveMarketItemInfo["item_id"].Value;
        string name = stoveMarketItemInfo["name"].Value;
        double price = stoveMarketItemInfo["price"].AsDouble;
        string currency = stoveMarketItemInfo["currency"].Value;
        int quantity = 1;

        // The event and its single item share one price, so a price of 4.99 gives revenue 4.99 on
        // both with quantity 1.
        TuneEvent purchaseEvent = new TuneEvent("purchase");
        purchaseEvent.contentId = item_id;
        purchaseEvent.name = "purchase";
        purchaseEvent.revenue = price;
        purchaseEvent.currencyCode = currency;
        purchaseEvent.quantity = quantity;

        TuneItem[] eventItems = new TuneItem[1];
        eventItems[0].name = name;
        eventItems[0].unitPrice = price;
        eventItems[0].quantity = 1;
        eventItems[0].revenue = price;
        purchaseEvent.eventItems = eventItems;
        
        Tune.MeasureEvent(purchaseEvent);
    }
}
