// Stands in for the DraraVo (Prirelin/Solmemex display ad) SDK's entry point DraraVoPlugin. No ad is
// ever shown: the ending ad answers through OnEndingAdFailedToShow, as the SDK does with no fill.
using UnityEngine;

namespace DraraVo
{
    public static class DraraVoPlugin
    {
        public delegate void onBtnClickListener(bool finish);
        public delegate void onEndingAdFailedToShow();
        public delegate void onEndingAdShowed();

        public static onBtnClickListener OnBtnClickListener;
        public static onEndingAdFailedToShow OnEndingAdFailedToShow;
        public static onEndingAdShowed OnEndingAdShowed;

        public static bool Initialized { get; private set; }
        public static int RefreshTime { get; private set; }

        public static void init()
        {
            Initialized = true;
            Debug.Log("[DraraVo] init");
        }

        public static void setRefreshTime(int seconds)
        {
            RefreshTime = seconds;
        }

        public static void showEndingAd(string spotkey)
        {
            Debug.Log("[DraraVo] showEndingAd " + spotkey + ": no fill");
            if (OnEndingAdFailedToShow != null)
                OnEndingAdFailedToShow();
        }

        public static void destroy()
        {
            Initialized = false;
            Debug.Log("[DraraVo] destroy");
        }
    }
}
