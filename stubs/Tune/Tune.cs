// Stands in for the TUNE (MobileAppTracking) Unity SDK (TuneSDK): sessions and events are logged,
// nothing is sent.
using UnityEngine;

namespace TuneSDK
{
    public static class Tune
    {
        private static string userId;

        public static void Init(string advertiserId, string conversionKey) { Debug.Log("[Tune] Init " + advertiserId); }
        public static void MeasureSession() { Debug.Log("[Tune] MeasureSession user=" + userId); }
        public static void SetUserId(string id) { userId = id; }
        public static void MeasureEvent(string eventName) { MeasureEvent(new TuneEvent(eventName)); }

        public static void MeasureEvent(TuneEvent tuneEvent)
        {
            Debug.Log(string.Format("[Tune] MeasureEvent {0} user={1} content={2} revenue={3} {4} quantity={5} items={6}",
                tuneEvent.name, userId, tuneEvent.contentId, tuneEvent.revenue, tuneEvent.currencyCode,
                tuneEvent.quantity, tuneEvent.eventItems == null ? 0 : tuneEvent.eventItems.Length));
        }
    }

    public class TuneEvent
    {
        public string name;
        public string contentId;
        public double revenue;
        public string currencyCode;
        public int quantity;
        public TuneItem[] eventItems;

        public TuneEvent(string name) { this.name = name; }
    }

    public struct TuneItem
    {
        public string name;
        public double unitPrice;
        public int quantity;
        public double revenue;
    }
}
