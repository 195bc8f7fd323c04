/*
 * Builds the Java popup ad object, bound to the current Unity activity and to a proxy that routes
 * its callbacks to the given listener, then passes show requests with a spot key through to it by
 * method name.
 */
using UnityEngine;

 

namespace DraraVo.PopupAd
{
  internal class PopupAdPlugin
  {

    private AndroidJavaObject popupAd;

    public PopupAdPlugin(global::DraraVo.Common.IEventCallbackListener listener)
    {

      AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
      AndroidJavaObject currentActivity = jc.GetStatic<AndroidJavaObject>("currentActivity"); 
      popupAd = new AndroidJavaObject("com.prirelin.displayad.common.unity.DraraVoUnityPopupAd",
                currentActivity,
                new PopupAdEventCallbackListener(listener)); 

    }

    /**
     * Gets an ad from the ad server and presents it in a popupad 
     */
    public void showPopupAd(string spotkey)
    { 
      popupAd.Call("showPopupAd", spotkey);
    }
  }
}
