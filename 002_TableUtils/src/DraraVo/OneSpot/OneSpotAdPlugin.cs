/*
 * Wraps a Java one-spot ad object built from the current Unity activity and a proxy that relays
 * its events to the given listener. Showing an ad passes the spot key to Java, and the outcome
 * arrives only through those callbacks.
 */
using UnityEngine;
using DraraVo.Common;

namespace DraraVo.OneSpot
{
    internal class OneSpotAdPlugin
    {
        private AndroidJavaObject oneSpotAd;

        public OneSpotAdPlugin(IOneSpotEventCallbackListener listener)
        {
            AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject activity = jc.GetStatic<AndroidJavaObject>("currentActivity");
            oneSpotAd = new AndroidJavaObject(
                "com.prirelin.displayad.common.unity.DraraVoUnityOneSpot",
                activity, new OneSpotAdEventCallbackListener(listener));
        }
        public void showOneSpotAd(string spotKey)
        {
            oneSpotAd.Call("showOneSpotAd", spotKey);
        }
    }

}
