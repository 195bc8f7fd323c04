/*
 * Static wrappers over Unity Analytics. SendEventBeforeFirstPatch stops sending once
 * Util.IsFirstPatchEnded returns true. SendEvent picks the CustomEvent overload depending on
 * whether parameters were given. OnPurchased records a transaction only while
 * GlobalVariable.UseUnityAnalytics is true.
 */
using System.Collections.Generic;
using UnityEngine.Analytics;
using SimpleJSON;

public class UnityAnalyticsManager
{
    public static void SendEventBeforeFirstPatch(string name)
    {
        if (Util.IsFirstPatchEnded())
        {
            return;
        }

        Analytics.CustomEvent(name);
    }

    public static void SendEvent(string name, Dictionary<string, object> dic = null)
    {
        // A null dictionary sends the event by name alone through the overload with no parameters.
        if (dic == null)
        {
            Analytics.CustomEvent(name);
        }
        else
        {
            Analytics.CustomEvent(name, dic);
        }
    }

    public static void OnPurchased(string orderID, JSONNode stoveMarketItemInfo)
    {
		// Unity Analytics.
		if ( GlobalVariable.UseUnityAnalytics == true ) {
			string item_id  = stoveMarketItemInfo["item_id"].Value;
	        string name = stoveMarketItemInfo["name"].Value;
	        double price = stoveMarketItemInfo["price"].AsDouble;
	        // Analytics.Transaction takes a decimal amount, so the price parsed as a double is
	        // converted here.
	        decimal decimalPrice = new decimal(price);
	        string currency = stoveMarketItemInfo["currency"].Value;
	        Analytics.Transaction(item_id, decimalPrice, currency);
		}
    }
}
