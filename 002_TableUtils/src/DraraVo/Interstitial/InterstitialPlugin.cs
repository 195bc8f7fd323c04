/*
 * Wraps a Java interstitial ad object built from the current Unity activity and a callback proxy.
 * Showing returns nothing: its outcome comes back only through the listener passed to the
 * constructor.
 */
using UnityEngine;
using DraraVo.Common;

namespace DraraVo.Interstitial
{  
		internal class InterstitialPlugin
		{		
			private AndroidJavaObject interstitialAd;

			public InterstitialPlugin(DraraVo.Common.IEventCallbackListener listener)
			{
                AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
                AndroidJavaObject activity = jc.GetStatic<AndroidJavaObject>("currentActivity");
                interstitialAd = new AndroidJavaObject(
                    "com.prirelin.displayad.common.unity.DraraVoUnityInterstitial", 
                    activity, new InterstitialEventCallbackListener(listener));
			}		
			public void showInterstitialAd(string spotkey)
			{				 
				interstitialAd.Call ("showInterstitialAd", spotkey);
			}	
		}	 
}
