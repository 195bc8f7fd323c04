/*
 * Wraps a Java native ad object built from the current Unity activity and a callback proxy. Each
 * method forwards to the Java method of the same name. Load results arrive through the listener,
 * while ad contents and URLs are read back as strings. The constructor must run first, because
 * every method calls into the Java object it creates.
 */
using UnityEngine;

namespace DraraVo.NativeAd
{			
	internal class NativeAdPlugin
	{
		private AndroidJavaObject nativeAd;

		public NativeAdPlugin(INativeAdEventCallbackListener listener)
		{
            AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject activity = jc.GetStatic<AndroidJavaObject>("currentActivity");
		    nativeAd = new AndroidJavaObject(
				"com.prirelin.displayad.nativead.unity.SolmemexNativeAdUnity", 
				activity, new NativeAdEventCallbackListener(listener));
		}		
		public void create (string spotkey)
		{
            nativeAd.Call("create", spotkey);
		}
		public void loadAd()
		{
			nativeAd.Call ("loadAd");
		}

		public void destroyAd ()
		{
			nativeAd.Call ("destroyAd");
		}
        public string getNativeAdContents()
        {
			string rtrnAd = nativeAd.Call<string> ("getNativeAdContents");
			return rtrnAd;
        }
        public string getNativeAdImpressionURL()
        {
			string nativeAdImpressionURL = nativeAd.Call<string> ("getNativeAdImpressionURL");

			return nativeAdImpressionURL;
        }
        public string getNativeAdClickURL()
        {
			string nativeAdClickURL = nativeAd.Call<string> ("getNativeAdClickURL");

			return nativeAdClickURL;

        }
        /// <summary>
        /// Tells the Java side that the ad was shown; this wrapper keeps no impression state of its
        /// own.
        /// </summary>
        public void impressionAction()
        {
            nativeAd.Call("impressionAction");
        }

        public void clickAction()
        {
            nativeAd.Call("clickAction");
        }
	}

}
