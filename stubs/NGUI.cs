// Stand-in for NGUI, the UI library (global namespace): widgets, labels, sliders, panels, NGUITools and the alpha tween.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

	public Color color = Color.white;
	public Pivot pivot = Pivot.Center;

	/// <summary>The widget's size before the transform's scale.</summary>
	public Vector2 relativeSize = Vector2.one;
}

public class UILabel : UIWidget
{
	public string text = string.Empty;
}

public class UISlider : MonoBehaviour
{
	public float sliderValue;
}

public class UIPanel : MonoBehaviour { }

public static class NGUITools
{
	public static void SetActive(GameObject go, bool state)
	{
		if (go != null) go.SetActive(state);
	}
}

/// <summary>Fades the widget on its GameObject from its current alpha to the target over the duration.</summary>
public class TweenAlpha : MonoBehaviour
{
	public float from;
	public float to;
	public float duration;
	private float elapsed;
	private UIWidget widget;

	public static TweenAlpha Begin(GameObject go, float duration, float alpha)
	{
		TweenAlpha tween = go.GetComponent<TweenAlpha>();
		if (tween == null) tween = go.AddComponent<TweenAlpha>();
		tween.widget = go.GetComponent<UIWidget>();
		tween.from = tween.widget != null ? tween.widget.color.a : 1f;
		tween.to = alpha;
		tween.duration = duration;
		tween.elapsed = 0f;
		tween.enabled = true;
		return tween;
	}

	private void Update()
	{
		elapsed += Time.deltaTime;
		float t = duration > 0f ? Mathf.Clamp01(elapsed / duration) : 1f;
		if (widget != null) widget.color = new Color(widget.color.r, widget.color.g, widget.color.b, Mathf.Lerp(from, to, t));
		if (t >= 1f) enabled = false;
	}
}
