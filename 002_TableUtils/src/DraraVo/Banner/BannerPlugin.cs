/*
 * Wraps one Android banner object, built against the current Unity activity with a callback proxy
 * that reports load results to the given listener. Each public method forwards by name to a Java
 * method with the same arguments.
 */
using UnityEngine;
using DraraVo.Common;

namespace DraraVo.Banner
{
		internal class BannerPlugin
		{
				private AndroidJavaObject bannerAndroidObject;

				public BannerPlugin (DraraVo.Common.IEventCallbackListener listener)
				{
						// Gets the running activity from UnityPlayer's static currentActivity
						// field, so this constructor needs an Android player.
						AndroidJavaClass jc = new AndroidJavaClass ("com.unity3d.player.UnityPlayer");
						AndroidJavaObject activity = jc.GetStatic<AndroidJavaObject> ("currentActivity");
						bannerAndroidObject = new AndroidJavaObject (
								"com.prirelin.displayad.common.unity.DraraVoUnityBanner",
								activity, new BannerEventCallbackListener (listener));
				}

				public void createBannerView (string spotkey, int gravity)
				{
						// The spot key and gravity integer are passed unchanged, and the Java side
						// interprets them.
						bannerAndroidObject.Call ("create", spotkey, gravity);
				}

				public void startBannerAd (string spotkey)
				{
						bannerAndroidObject.Call ("startBannerAd", spotkey);
				}
				public void pauseBannerAd (string spotkey)
				{
						bannerAndroidObject.Call ("pauseBannerAd", spotkey);
				}
				public void stopBannerAd (string spotkey)
				{
						bannerAndroidObject.Call ("stopBannerAd", spotkey);
				}

				public void setVisibility (bool visible)
				{
						bannerAndroidObject.Call ("setVisibility", visible);
				}
		}
}
