using System;
using DraraVo.Common;

namespace DraraVo.OneSpot
{
    public class OneSpotAd : IOneSpotEventCallbackListener
    {
        public event EventHandler<EventArgs> OnOneSpotAdReceiveSuccess;
        public event EventHandler<ErrorResult> OnOneSpotAdReceiveFailed;
        public event EventHandler<EventArgs> OnOneSpotAdClosed;
        public event EventHandler<EventArgs> OnVideoComplete;

        private readonly string spotkey;
        private readonly OneSpotAdPlugin plugin;

        public OneSpotAd(string spotkey)
        {
            this.spotkey = spotkey;
            plugin = new OneSpotAdPlugin(this);
        }

        public void showOneSpotAd() { plugin.showOneSpotAd(spotkey); }

        void IOneSpotEventCallbackListener.AdLoadSuccess()
        {
            if (OnOneSpotAdReceiveSuccess != null) OnOneSpotAdReceiveSuccess(this, EventArgs.Empty);
        }

        void IOneSpotEventCallbackListener.AdLoadFailed(int errorCode, string errorMessage)
        {
            if (OnOneSpotAdReceiveFailed != null) OnOneSpotAdReceiveFailed(this, new ErrorResult { errorCode = errorCode, errorMessage = errorMessage });
        }

        void IOneSpotEventCallbackListener.AdClose()
        {
            if (OnOneSpotAdClosed != null) OnOneSpotAdClosed(this, EventArgs.Empty);
        }

        void IOneSpotEventCallbackListener.VideoComplete()
        {
            if (OnVideoComplete != null) OnVideoComplete(this, EventArgs.Empty);
        }
    }
}
