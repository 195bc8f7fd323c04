/*
 * Declares callbacks for a live-ops popup click and its cancel button.
 */
using UnityEngine;

namespace PrirelinUnityAOS
{
	interface SolmemexLiveOpsPopupUnityEventListener {

		void onPopupClick();

		void onCancelPopupBtnClick();
	
	}
}
