/*
 * Same ad callbacks as the common listener, plus one for video completion.
 */
using UnityEngine;
using DraraVo.Common;

namespace DraraVo.OneSpot {
	interface IOneSpotEventCallbackListener {
		void AdLoadSuccess();
		void AdLoadFailed(int errorCode, string errorMessage);
		void AdClose();
		void VideoComplete();
	}
}
