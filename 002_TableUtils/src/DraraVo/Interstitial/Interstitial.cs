using System;
using DraraVo.Common;

namespace DraraVo.Interstitial
{
    public class Interstitial : IEventCallbackListener
    {
        public event EventHandler<EventArgs> OnInterstitialReceiveSuccess;
        public event EventHandler<ErrorResult> OnInterstitialReceiveFailed;
        public event EventHandler<EventArgs> OnInterstitialClosed;

        private readonly string spotkey;
        private readonly InterstitialPlugin plugin;

        public Interstitial(string spotkey)
        {
            this.spotkey = spotkey;
            plugin = new InterstitialPlugin(this);
        }

        public void showInterstitialAd() { plugin.showInterstitialAd(spotkey); }

        void IEventCallbackListener.AdLoadSuccess()
        {
            if (OnInterstitialReceiveSuccess != null) OnInterstitialReceiveSuccess(this, EventArgs.Empty);
        }

        void IEventCallbackListener.AdLoadFailed(int errorCode, string errorMessage)
        {
            if (OnInterstitialReceiveFailed != null) OnInterstitialReceiveFailed(this, new ErrorResult { errorCode = errorCode, errorMessage = errorMessage });
        }

        void IEventCallbackListener.AdClose()
        {
            if (OnInterstitialClosed != null) OnInterstitialClosed(this, EventArgs.Empty);
        }
    }
}
