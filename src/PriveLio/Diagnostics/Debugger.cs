using UnityEngine;

namespace PriveLio.Diagnostics {
	//
	// Checks and log lines of the game's framework.
	//
	public static class Debugger {
		// Logs an error when condition is false; the game goes on.
		public static void Assert(bool condition, string message = null) {
			if(!condition) {
				Debug.LogError("Assertion failed" + (message == null ? string.Empty : " : " + message));
			}
		}

		public static void Log(string message) {
			Debug.Log(message);
		}
	}
}
