using System.Collections;
using UnityEngine;

namespace PriveLio {
	//
	// Runs coroutines for code that is not a script (static helpers), on an object kept across
	// scene loads.
	//
	public static class TaskManager {
		class Runner : MonoBehaviour {
		}

		public static Coroutine StartCoroutine(IEnumerator routine) {
			return SingletonMonoBehaviour<Runner>.Instance.StartCoroutine(routine);
		}
	}
}
