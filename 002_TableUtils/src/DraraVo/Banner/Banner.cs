using System;
using DraraVo.Common;

namespace DraraVo.Banner
{
    public class Banner : IEventCallbackListener
    {
        public const int GRAVITY_TOP = 48;
        public const int GRAVITY_BOTTOM = 80;

        public event EventHandler<EventArgs> OnBannerAdReceiveSuccess;
        public event EventHandler<ErrorResult> OnBannerAdReceiveFailed;

        private readonly string spotkey;
        private readonly BannerPlugin plugin;

        public Banner(string spotkey, int gravity)
        {
            this.spotkey = spotkey;
            plugin = new BannerPlugin(this);
            plugin.createBannerView(spotkey, gravity);
        }

        public void startBannerAd() { plugin.startBannerAd(spotkey); }
        public void pauseBannerAd() { plugin.pauseBannerAd(spotkey); }
        public void stopBannerAd() { plugin.stopBannerAd(spotkey); }
        public void setVisibility(bool visible) { plugin.setVisibility(visible); }

        void IEventCallbackListener.AdLoadSuccess()
        {
            if (OnBannerAdReceiveSuccess != null) OnBannerAdReceiveSuccess(this, EventArgs.Empty);
        }

        void IEventCallbackListener.AdLoadFailed(int errorCode, string errorMessage)
        {
            if (OnBannerAdReceiveFailed != null) OnBannerAdReceiveFailed(this, new ErrorResult { errorCode = errorCode, errorMessage = errorMessage });
        }

        void IEventCallbackListener.AdClose()
        {
        }
    }
}
