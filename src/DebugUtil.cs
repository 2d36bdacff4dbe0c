using UnityEngine;

public static class DebugUtil {
	public static void Assert(bool condition) {
		if(!condition) {
			Debug.LogError("Assertion failed");
		}
	}
}
