using UnityEngine;

public static class DisplayMetricsUtil {
	/// <summary>
	/// One value per entry of StartupManager's font arrays, in that order.
	/// </summary>
	public enum ResolutionType {
		Low,
		Medium,
		High,
	};

	/// <summary>
	/// Sized by the longer side of the screen: below 1024 pixels Low, below 2048 Medium, else High.
	/// </summary>
	public static ResolutionType GetResolutionType() {
		int longSide = Mathf.Max(Screen.width, Screen.height);
		if(longSide < 1024) {
			return ResolutionType.Low;
		}
		if(longSide < 2048) {
			return ResolutionType.Medium;
		}
		return ResolutionType.High;
	}
}
