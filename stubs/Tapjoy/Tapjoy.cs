// Stands in for the Tapjoy Unity SDK (TapjoyUnity.Tapjoy, event tracking and user cohorts).
// Nothing is sent: each call is logged. The old namespace `Tapjoy` is named by SkirmishPanel only.
using UnityEngine;

namespace TapjoyUnity
{
    public static class Tapjoy
    {
        public static void SetUserID(string userId) { Log("SetUserID " + userId); }
        public static void SetUserLevel(int level) { Log("SetUserLevel " + level); }
        public static void SetUserFriendCount(int count) { Log("SetUserFriendCount " + count); }
        public static void SetUserCohortVariable(int index, string value) { Log("SetUserCohortVariable " + index + " " + value); }

        public static void TrackEvent(string category, string name, long value)
        {
            TrackEvent(category, name, null, null, null, value, null, 0, null, 0);
        }

        public static void TrackEvent(string category, string name, string parameter1, string parameter2, long value)
        {
            TrackEvent(category, name, parameter1, parameter2, null, value, null, 0, null, 0);
        }

        public static void TrackEvent(string category, string name, string parameter1, string parameter2,
            string value1Name, long value1, string value2Name, long value2, string value3Name, long value3)
        {
            string text = "TrackEvent " + category + "/" + name;
            if (parameter1 != null || parameter2 != null) text += " [" + parameter1 + ", " + parameter2 + "]";
            text += " " + (value1Name ?? "value") + "=" + value1;
            if (value2Name != null) text += " " + value2Name + "=" + value2;
            if (value3Name != null) text += " " + value3Name + "=" + value3;
            Log(text);
        }

        private static void Log(string message) { Debug.Log("[Tapjoy] " + message); }
    }
}

namespace Tapjoy
{
    public static class TapjoyLegacy
    {
    }
}
