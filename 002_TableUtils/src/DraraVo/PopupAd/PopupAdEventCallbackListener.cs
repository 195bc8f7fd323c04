/*
 * Bridges callbacks from an Android Java ad object into C#. An instance is handed to the Java side
 * as an implementation of the Java interface named in the base constructor call. Each incoming
 * call is logged and then passed on to the wrapped listener when one was given.
 */
using UnityEngine;

 

namespace DraraVo.PopupAd
{ 
  internal class PopupAdEventCallbackListener : AndroidJavaProxy
  {
    /// <summary>
    /// Null is accepted here; every callback then only writes its log line.
    /// </summary>
    private global::DraraVo.Common.IEventCallbackListener listener = null;

    public const string ANDROID_UNITY_COMMON_CALLBACK_CLASS_NAME = "com.prirelin.displayad.common.unity.DraraVoUnityCallbackListener";

    internal PopupAdEventCallbackListener(global::DraraVo.Common.IEventCallbackListener listener)
      : base("com.prirelin.displayad.common.unity.DraraVoUnityCallbackListener")
    {
      this.listener = listener;
    }

    /**
     *  Called when an ad has loaded successfully.
     * @method AdLoadSuccess
     */
    private void AdLoadSuccess()
    {
      // The Java side calls this through the proxy by method name, so the name and parameter list
      // must stay matched to the Java interface.
      Debug.Log("PopupAdEventCallbackListener : AdLoadSuccess");
      if (listener != null)
        listener.AdLoadSuccess();
    }

    /**
     * Called when an ad fails to load.
     * @method AdLoadFailed
     * @param errorCode
     * @param errorMessage
     */
    private void AdLoadFailed(int errorCode, string errorMessage)
    { 
      Debug.Log("PopupAdEventCallbackListener : AdLoadFailed : errorCode > " + errorCode + ", errorMessage > " + errorMessage);
      if (listener != null)
        listener.AdLoadFailed(errorCode, errorMessage);
    }

    private void AdClose()
    { 
      Debug.Log("PopupAdEventCallbackListener : AdClose"); 
      if (listener != null)
        listener.AdClose();
    }

  }
}
