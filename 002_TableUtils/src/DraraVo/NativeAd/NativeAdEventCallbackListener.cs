/*
 * Receives native ad callbacks from Android through a Java interface proxy and relays them to an
 * INativeAdEventCallbackListener. A successful load carries the ad's text fields, image URLs and
 * image sizes, and a failure carries an error code and message.
 */
using UnityEngine;
using DraraVo.Common;

namespace DraraVo.NativeAd
{
	internal class NativeAdEventCallbackListener : AndroidJavaProxy
	{
		private INativeAdEventCallbackListener listener;
		public const string ANDROID_NATIVEAD_CALLBACK_CLASS_NAME = "com.prirelin.displayad.nativead.unity.SolmemexNativeAdUnityCallbackListener";
		internal NativeAdEventCallbackListener(INativeAdEventCallbackListener listener) : base(ANDROID_NATIVEAD_CALLBACK_CLASS_NAME)
		{
			this.listener = listener;
		}

        /// <summary>
        /// Java calls this by name with eleven values in this order, so the parameter list must
        /// match the Java-side call. The values reach the listener in the same order.
        /// </summary>
        private void AdLoadSuccess(string title, string iconImgURL, int iconHeight, int iconWidth, string summary_description, string detail_description, string screenshotsImgURL
		                           ,int screenShotsHeight, int screenShotsWidth, string rating, string action)
		{
            Debug.Log("NativeAdEventCallbackListener : AdLoadSuccess");

			if(listener != null){
				listener.AdLoadSuccess(title, iconImgURL, iconHeight, iconWidth, summary_description, 
				                       detail_description, screenshotsImgURL, screenShotsHeight, screenShotsWidth, 
				                       rating, action);
			}
		}

        private void AdLoadFailed(int errorCode, string errorMessage)
		{
            Debug.Log("NativeAdEventCallbackListener : AdLoadFailed : errorCode > " + errorCode + ", errorMessage > " + errorMessage);

			// Without a listener, failures are only logged.
			if(listener != null){
				listener.AdLoadFailed(errorCode,errorMessage);
			}		
		} 
	}
}
