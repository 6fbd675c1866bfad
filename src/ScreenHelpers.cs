/*
 * Gives the screen's width over its height, so 800x600 gives about 1.33.
 */
using UnityEngine;

public class ScreenHelpers {
	public static float GetAspectRatio() {
		return (float)Screen.width / (float)Screen.height;
	}
}
