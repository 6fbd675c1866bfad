// Stand-in for GoKit, the tween library (global namespace): tweens, flows, splines and Go, which advances them each frame.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum EaseType { Linear, QuadOut }

public enum LoopType { RestartFromBeginning, Yoyo }

/// <summary>
/// Runs for duration × iterations seconds of game time once it is added to Go and played. A tween that
/// Go runs is finished when it completes: its handler runs, then it is no longer valid.
/// </summary>
public abstract class AbstractTween
{
	private const double CompletionTolerance = 1e-4;

	protected float duration;
	protected int iterations = 1;
	protected LoopType loopType;
	private double elapsed;
	private bool playing;
	private bool destroyed;
	private Action<AbstractTween> onComplete;

	internal float totalDuration { get { return duration * iterations; } }

	public AbstractTween setOnCompleteHandler(Action<AbstractTween> onComplete)
	{
		this.onComplete = onComplete;
		return this;
	}

	public virtual bool isValid() { return !destroyed; }

	public void play()
	{
		playing = true;
	}

	/// <summary>Jumps to that time and shows it, playing or not.</summary>
	public void goTo(float time)
	{
		elapsed = Math.Max(0.0, Math.Min(time, totalDuration));
		apply(elapsed);
	}

	public void goToAndPlay(float time)
	{
		goTo(time);
		play();
	}

	public void destroy()
	{
		destroyed = true;
		playing = false;
		Go.removeTween(this);
	}

	internal bool isPlaying { get { return playing && isValid(); } }

	internal void update(float deltaTime)
	{
		elapsed += deltaTime;
		if (elapsed < totalDuration - CompletionTolerance)
		{
			apply(elapsed);
			return;
		}
		elapsed = totalDuration;
		apply(elapsed);
		playing = false;
		if (onComplete != null) onComplete(this);
		destroy();
	}

	internal abstract void apply(double time);
}

public class Tween : AbstractTween
{
	private readonly object target;
	private readonly TweenConfig config;

	public Tween(object target, float duration, TweenConfig config) : this(target, duration, config, null) { }

	public Tween(object target, float duration, TweenConfig config, Action<AbstractTween> onComplete)
	{
		this.target = target;
		this.duration = duration;
		this.config = config;
		iterations = config.iterations;
		loopType = config.loopType;
		setOnCompleteHandler(onComplete);
	}

	/// <summary>Not destroyed, and its target is still alive.</summary>
	public override bool isValid()
	{
		UnityEngine.Object unityTarget = target as UnityEngine.Object;
		return base.isValid() && (ReferenceEquals(unityTarget, null) || unityTarget != null);
	}

	internal override void apply(double time)
	{
		if (!isValid()) return;
		int iteration = duration > 0f ? Math.Min((int)(time / duration), iterations - 1) : iterations - 1;
		float t = duration > 0f ? (float)((time - iteration * duration) / duration) : 1f;
		t = Mathf.Clamp01(t);
		if (loopType == LoopType.Yoyo && iteration % 2 == 1) t = 1f - t;
		if (config.easeType == EaseType.QuadOut) t = t * (2f - t);
		foreach (TweenProperty property in config.properties) property.apply((Transform)target, t);
	}
}

/// <summary>Plays the tweens inserted into it, each from its own start time, as one timeline.</summary>
public class TweenFlow : AbstractTween
{
	private readonly List<KeyValuePair<float, AbstractTween>> items = new List<KeyValuePair<float, AbstractTween>>();

	public TweenFlow insert(float startTime, AbstractTween tween)
	{
		items.Add(new KeyValuePair<float, AbstractTween>(startTime, tween));
		duration = Math.Max(duration, startTime + tween.totalDuration);
		return this;
	}

	internal override void apply(double time)
	{
		foreach (KeyValuePair<float, AbstractTween> item in items)
		{
			item.Value.apply(Math.Max(0.0, Math.Min(time - item.Key, item.Value.totalDuration)));
		}
	}
}

public class TweenConfig
{
	internal readonly List<TweenProperty> properties = new List<TweenProperty>();
	internal EaseType easeType = EaseType.Linear;
	internal int iterations = 1;
	internal LoopType loopType = LoopType.RestartFromBeginning;

	public TweenConfig position(Vector3 endValue, bool isRelative = false)
	{
		properties.Add(new TweenProperty(TweenProperty.Kind.Position, endValue, null, isRelative));
		return this;
	}

	public TweenConfig localPosition(Vector3 endValue, bool isRelative = false)
	{
		properties.Add(new TweenProperty(TweenProperty.Kind.LocalPosition, endValue, null, isRelative));
		return this;
	}

	public TweenConfig scale(Vector3 endValue, bool isRelative = false)
	{
		properties.Add(new TweenProperty(TweenProperty.Kind.Scale, endValue, null, isRelative));
		return this;
	}

	public TweenConfig scalePath(GoSpline path, bool isRelative = false)
	{
		properties.Add(new TweenProperty(TweenProperty.Kind.Scale, Vector3.zero, path, isRelative));
		return this;
	}

	public TweenConfig setEaseType(EaseType easeType)
	{
		this.easeType = easeType;
		return this;
	}

	public TweenConfig setIterations(int iterations, LoopType loopType)
	{
		this.iterations = iterations;
		this.loopType = loopType;
		return this;
	}
}

/// <summary>
/// One animated value of a transform, taken from the transform when the tween first shows a frame.
/// Relative values and paths are added to that start value.
/// </summary>
internal class TweenProperty
{
	internal enum Kind { Position, LocalPosition, Scale }

	private readonly Kind kind;
	private readonly Vector3 endValue;
	private readonly GoSpline path;
	private readonly bool isRelative;
	private bool hasStart;
	private Vector3 start;

	internal TweenProperty(Kind kind, Vector3 endValue, GoSpline path, bool isRelative)
	{
		this.kind = kind;
		this.endValue = endValue;
		this.path = path;
		this.isRelative = isRelative;
	}

	internal void apply(Transform target, float t)
	{
		if (!hasStart)
		{
			start = kind == Kind.Position ? target.position : (kind == Kind.LocalPosition ? target.localPosition : target.localScale);
			hasStart = true;
		}
		Vector3 value;
		if (path != null) value = isRelative ? start + path.getPointOnPath(t) : path.getPointOnPath(t);
		else value = isRelative ? start + endValue * t : start + (endValue - start) * t;

		if (kind == Kind.Position) target.position = value;
		else if (kind == Kind.LocalPosition) target.localPosition = value;
		else target.localScale = value;
	}
}

/// <summary>A path through its nodes: straight segments, or a smooth curve that passes through each node.</summary>
public class GoSpline
{
	private readonly Vector3[] nodes;
	private readonly bool useStraightLines;

	public GoSpline(Vector3[] nodes) : this(nodes, false) { }

	public GoSpline(Vector3[] nodes, bool useStraightLines)
	{
		this.nodes = nodes;
		this.useStraightLines = useStraightLines;
	}

	/// <summary>Each segment between two nodes takes an equal share of t.</summary>
	internal Vector3 getPointOnPath(float t)
	{
		int segments = nodes.Length - 1;
		if (segments < 1) return nodes[0];
		int segment = Math.Min((int)(t * segments), segments - 1);
		float u = t * segments - segment;
		Vector3 p1 = nodes[segment];
		Vector3 p2 = nodes[segment + 1];
		if (useStraightLines) return p1 + (p2 - p1) * u;

		// Catmull-Rom, with the end nodes standing in for the missing neighbours.
		Vector3 p0 = nodes[Math.Max(segment - 1, 0)];
		Vector3 p3 = nodes[Math.Min(segment + 2, segments)];
		float u2 = u * u, u3 = u2 * u;
		return 0.5f * ((2f * p1) + (p2 - p0) * u + (2f * p0 - 5f * p1 + 4f * p2 - p3) * u2 + (3f * p1 - p0 - 3f * p2 + p3) * u3);
	}
}

/// <summary>Advances every added tween that is playing by Time.deltaTime in its Update, from a GameObject it makes when first needed.</summary>
public class Go : MonoBehaviour
{
	private static Go instance;
	private readonly List<AbstractTween> tweens = new List<AbstractTween>();

	private static Go Instance
	{
		get
		{
			if (instance == null) instance = new GameObject("GoKit").AddComponent<Go>();
			return instance;
		}
	}

	public static void addTween(AbstractTween tween)
	{
		if (!Instance.tweens.Contains(tween)) Instance.tweens.Add(tween);
	}

	public static bool removeTween(AbstractTween tween)
	{
		return instance != null && instance.tweens.Remove(tween);
	}

	private void Update()
	{
		foreach (AbstractTween tween in tweens.ToArray())
		{
			if (!tween.isValid()) tweens.Remove(tween);
			else if (tween.isPlaying) tween.update(Time.deltaTime);
		}
	}
}

public static class GoKitTweenExtensions
{
	/// <summary>Tweens the local position to endValue (or by it, when relative), starting now.</summary>
	public static Tween localPositionTo(this Transform self, float duration, Vector3 endValue, bool isRelative = false)
	{
		Tween tween = new Tween(self, duration, new TweenConfig().localPosition(endValue, isRelative));
		Go.addTween(tween);
		tween.play();
		return tween;
	}
}
