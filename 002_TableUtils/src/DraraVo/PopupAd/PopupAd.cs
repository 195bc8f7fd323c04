using System;
using DraraVo.Common;

namespace DraraVo.PopupAd
{
    public class PopupAd : IEventCallbackListener
    {
        public event EventHandler<EventArgs> OnPopupAdReceiveSuccess;
        public event EventHandler<ErrorResult> OnPopupAdReceiveFailed;
        public event EventHandler<EventArgs> OnPopupAdClosed;

        private readonly string spotkey;
        private readonly PopupAdPlugin plugin;

        public PopupAd(string spotkey)
        {
            this.spotkey = spotkey;
            plugin = new PopupAdPlugin(this);
        }

        public void showPopupAd() { plugin.showPopupAd(spotkey); }

        void IEventCallbackListener.AdLoadSuccess()
        {
            if (OnPopupAdReceiveSuccess != null) OnPopupAdReceiveSuccess(this, EventArgs.Empty);
        }

        void IEventCallbackListener.AdLoadFailed(int errorCode, string errorMessage)
        {
            if (OnPopupAdReceiveFailed != null) OnPopupAdReceiveFailed(this, new ErrorResult { errorCode = errorCode, errorMessage = errorMessage });
        }

        void IEventCallbackListener.AdClose()
        {
            if (OnPopupAdClosed != null) OnPopupAdClosed(this, EventArgs.Empty);
        }
    }
}
