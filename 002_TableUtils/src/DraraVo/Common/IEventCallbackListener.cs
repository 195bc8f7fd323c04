/*
 * Callbacks raised when an ad loads, fails to load, or closes.
 */
using UnityEngine;

namespace DraraVo.Common {
	interface IEventCallbackListener {
		void AdLoadSuccess();
		void AdLoadFailed(int errorCode, string errorMessage);
		void AdClose();
	}
}
