/*
 * Receives interstitial ad callbacks from a Java object through AndroidJavaProxy. Each callback is
 * logged and then passed on to the C# listener given at construction. With a null listener, every
 * callback only writes its log line.
 */
using UnityEngine;

namespace DraraVo.Interstitial
{
	internal class InterstitialEventCallbackListener : AndroidJavaProxy
	{
        private DraraVo.Common.IEventCallbackListener listener;
        public const string ANDROID_UNITY_COMMON_CALLBACK_CLASS_NAME = "com.prirelin.displayad.common.unity.DraraVoUnityCallbackListener";
        internal InterstitialEventCallbackListener(DraraVo.Common.IEventCallbackListener listener) : base(ANDROID_UNITY_COMMON_CALLBACK_CLASS_NAME)
        {
            this.listener = listener;
        }

		/// <summary>
		/// Unity matches incoming Java calls to these methods by name and parameter types, so they
		/// are reached even though they are private; renaming one or changing its signature breaks
		/// delivery of that event.
		/// </summary>
		private void AdLoadSuccess()
		{
            Debug.Log("InterstitialEventCallbackListener : AdLoadSuccess");
			
			if(listener != null){
				listener.AdLoadSuccess();
			}
		}

		private void AdLoadFailed(int errorCode, string errorMessage)
		{
            Debug.Log("InterstitialEventCallbackListener : AdLoadFailed : errorCode > " + errorCode + ", errorMessage > " + errorMessage);

			if(listener != null){
				listener.AdLoadFailed(errorCode,errorMessage);
			}		
		} 

		private void AdClose()
		{
            Debug.Log("InterstitialEventCallbackListener : AdClose");
			if(listener != null){
				listener.AdClose();
			}
		}
	}
}
