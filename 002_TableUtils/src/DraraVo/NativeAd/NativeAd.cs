using System;
using DraraVo.Common;

namespace DraraVo.NativeAd
{
    public class NativeAd : INativeAdEventCallbackListener
    {
        public event EventHandler<NativeAdModel> OnNativeAdRequestSucceeded;
        public event EventHandler<ErrorResult> OnNativeAdRequestFailed;

        private readonly NativeAdPlugin plugin;

        public NativeAd(string spotkey)
        {
            plugin = new NativeAdPlugin(this);
            plugin.create(spotkey);
        }

        public void loadAd() { plugin.loadAd(); }
        public void impressionAction() { plugin.impressionAction(); }
        public void clickAction() { plugin.clickAction(); }
        public void destroyAd() { plugin.destroyAd(); }

        void INativeAdEventCallbackListener.AdLoadSuccess(string title, string iconImgURL, int iconHeight, int iconWidth, string summary_description, string detail_description, string screenshotsImgURL, int screenShotsHeight, int screenShotsWidth, string rating, string action)
        {
            if (OnNativeAdRequestSucceeded != null)
                OnNativeAdRequestSucceeded(this, new NativeAdModel
                {
                    title = title, iconImgURL = iconImgURL, iconHeight = iconHeight, iconWidth = iconWidth,
                    summary_description = summary_description, detail_description = detail_description,
                    screenshotsImgURL = screenshotsImgURL, screenShotsHeight = screenShotsHeight,
                    screenShotsWidth = screenShotsWidth, rating = rating, action = action
                });
        }

        void INativeAdEventCallbackListener.AdLoadFailed(int errorCode, string errorMessage)
        {
            if (OnNativeAdRequestFailed != null) OnNativeAdRequestFailed(this, new ErrorResult { errorCode = errorCode, errorMessage = errorMessage });
        }
    }
}
