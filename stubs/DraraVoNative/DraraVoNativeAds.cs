// Stands in for the Android side of the DraraVo (Prirelin/Solmemex) display ad SDK: the Java classes
// com.prirelin.displayad.* that the game's DraraVo plug-ins create through AndroidJavaObject with an
// AndroidJavaProxy listener. No ad is ever filled: a request (start/show/load) answers on the next
// frame through the listener's AdLoadFailed(NoFill, "no fill"), and a native ad has no contents.
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace DraraVo.Native
{
    public static class DraraVoNativeAds
    {
        public const int NoFill = 3;
        public const string NoFillMessage = "no fill";

        // Called by the engine's AndroidJavaObject for each Call; false when the class is not the ad SDK's.
        public static bool TryCall(string className, object[] constructorArgs, string methodName, object[] args, out object result)
        {
            result = null;
            if (className == null || !className.StartsWith("com.prirelin.displayad."))
                return false;
            switch (methodName)
            {
                case "startBannerAd":
                case "showInterstitialAd":
                case "showPopupAd":
                case "showOneSpotAd":
                case "loadAd":
                    AndroidJavaProxy listener = constructorArgs == null ? null : constructorArgs.OfType<AndroidJavaProxy>().FirstOrDefault();
                    Debug.Log("[DraraVo] " + className + "." + methodName + ": " + NoFillMessage);
                    if (listener != null)
                        EngineLoop.Post(() => Answer(listener, "AdLoadFailed", NoFill, NoFillMessage));
                    break;
            }
            return true;
        }

        private static void Answer(AndroidJavaProxy listener, string method, params object[] args)
        {
            MethodInfo info = listener.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (info != null)
                info.Invoke(listener, args);
        }
    }
}
