using System;
using System.Collections;

namespace PriveLio {
	//
	// The Facebook SDK as the framework starts it: made on first use, it starts the SDK on the next
	// frame (so screens entered now can listen) and raises onCompleteFacebookInit when the SDK's
	// init completes.
	//
	public class FacebookContext {
		public event Action onCompleteFacebookInit;

		public FacebookContext() {
			TaskManager.StartCoroutine(CoInit());
		}

		IEnumerator CoInit() {
			yield return null;
			FB.Init(OnInitComplete);
		}

		void OnInitComplete() {
			if(onCompleteFacebookInit != null) {
				onCompleteFacebookInit();
			}
		}
	}
}
