/*
 * Receives one-spot ad callbacks from Java through AndroidJavaProxy: load success, load failure
 * with a code and message, close, and video completion. Each callback is logged and, if a listener
 * was supplied at construction, passed on to it unchanged. With a null listener, only the log line
 * is produced.
 */
using UnityEngine;

namespace DraraVo.OneSpot
{ 
    internal class OneSpotAdEventCallbackListener : AndroidJavaProxy
	{
        private IOneSpotEventCallbackListener listener;
        public const string ANDROID_UNITY_COMMON_ONESPOT_CALLBACK_CLASS_NAME = "com.prirelin.displayad.common.unity.DraraVoUnityOneSpotCallbackListener";
        internal OneSpotAdEventCallbackListener(IOneSpotEventCallbackListener listener)
            : base(ANDROID_UNITY_COMMON_ONESPOT_CALLBACK_CLASS_NAME)
        {
            this.listener = listener;
        }

        /// <summary>
        /// Unity finds these private methods by reflection, using the Java call's method name and
        /// argument types. Renaming one, or changing its parameters, stops that event from reaching
        /// the listener.
        /// </summary>
        private void AdLoadSuccess()
        {
            Debug.Log("OneSpotAdEventCallbackListener : AdLoadSuccess");

            if (listener != null)
            {
                listener.AdLoadSuccess();
            }
        }

        private void AdLoadFailed(int errorCode, string errorMessage)
        {
            Debug.Log("OneSpotAdEventCallbackListener : AdLoadFailed : errorCode > " + errorCode + ", errorMessage > " + errorMessage);

            if (listener != null)
            {
                listener.AdLoadFailed(errorCode, errorMessage);
            }
        }

        private void AdClose()
        {
            Debug.Log("OneSpotAdEventCallbackListener : AdClose");
            if (listener != null)
            {
                listener.AdClose();
            }
        }

        private void VideoComplete()
        {
            Debug.Log("OneSpotAdEventCallbackListener : VideoComplete");
            if (listener != null)
            {
                listener.VideoComplete();
            }
        }
	}
}
