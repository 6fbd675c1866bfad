using UnityEngine;

public class UIHelpers {
	/// <summary>
	/// A rect in pixels from fractions of the screen; (0, 0.85, 1, 0.15) is the bottom 15% on 800x600:
	/// (0, 510, 800, 90).
	/// </summary>
	public static Rect RectByScreenPct(float xPct, float yPct, float widthPct, float heightPct) {
		return new Rect(xPct * Screen.width, yPct * Screen.height, widthPct * Screen.width, heightPct * Screen.height);
	}
}
