/*
 * Declares the two outcomes a native ad load reports: success with the ad's title, descriptions,
 * icon and screenshot URLs and sizes, rating and action label, or failure with an error code and
 * message.
 */
using UnityEngine;
using DraraVo.Common;

namespace DraraVo.NativeAd {
	interface INativeAdEventCallbackListener {
		void AdLoadSuccess(string title, 
		                          string iconImgURL, 
		                          int iconHeight, 
		                          int iconWidth, 
		                          string summary_description, 
		                          string detail_description, 
		                          string screenshotsImgURL, 
		                          int screenShotsHeight, 
		                          int screenShotsWidth,
		                          string rating,
		                          string action);
		void AdLoadFailed(int errorCode, string errorMessage);
	}
}
