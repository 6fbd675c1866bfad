// Stand-in for the Unity engine (UnityEngine): cameras, colliders, renderers, animation, audio and particle components.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// An orthographic camera that looks along +z from its position; rect is its part of the screen
	/// in viewport fractions.
	/// </summary>
	public sealed class Camera : Behaviour
	{
		public float orthographicSize = 5f;
		public float nearClipPlane = 0.3f;
		public Rect rect = new Rect(0f, 0f, 1f, 1f);

		/// <summary>The first active camera whose GameObject is tagged MainCamera.</summary>
		public static Camera main
		{
			get
			{
				foreach (Camera cam in (Camera[])FindObjectsOfType(typeof(Camera)))
				{
					if (cam.enabled && cam.gameObject.tag == "MainCamera") return cam;
				}
				return null;
			}
		}

		public float aspect { get { return (Screen.width * rect.width) / (Screen.height * rect.height); } }

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 cam = transform.position;
			return new Vector3((position.x - cam.x) / (2f * orthographicSize * aspect) + 0.5f,
				(position.y - cam.y) / (2f * orthographicSize) + 0.5f,
				position.z - cam.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			Vector3 cam = transform.position;
			return new Vector3(cam.x + (position.x - 0.5f) * 2f * orthographicSize * aspect,
				cam.y + (position.y - 0.5f) * 2f * orthographicSize,
				cam.z + position.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 view = WorldToViewportPoint(position);
			return new Vector3((rect.x + view.x * rect.width) * Screen.width, (rect.y + view.y * rect.height) * Screen.height, view.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			Vector3 view = new Vector3((position.x / Screen.width - rect.x) / rect.width, (position.y / Screen.height - rect.y) / rect.height, position.z);
			return ViewportToWorldPoint(view);
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			Vector3 onNearPlane = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
			return new Ray(onNearPlane, Vector3.forward);
		}
	}

	public class Collider : Component
	{
		public bool enabled = true;

		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
	}

	/// <summary>A box of size around center, both in the transform's space; its bounds follow the transform.</summary>
	public sealed class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;

		public override Bounds bounds
		{
			get
			{
				Vector3 scale = transform.lossyScale;
				Vector3 worldSize = Vector3.Scale(size, scale);
				return new Bounds(transform.TransformPoint(center), new Vector3(Mathf.Abs(worldSize.x), Mathf.Abs(worldSize.y), Mathf.Abs(worldSize.z)));
			}
		}
	}

	/// <summary>Draws a unit mesh (blank placeholder art): its bounds are the transform's world box.</summary>
	public class Renderer : Component
	{
		public bool enabled = true;

		public Bounds bounds
		{
			get
			{
				Vector3 scale = transform.lossyScale;
				return new Bounds(transform.position, new Vector3(Mathf.Abs(scale.x), Mathf.Abs(scale.y), Mathf.Abs(scale.z)));
			}
		}
	}

	public class MeshRenderer : Renderer { }

	/// <summary>Holds the line it is given; nothing draws it.</summary>
	public sealed class LineRenderer : Renderer
	{
		public bool useWorldSpace;
		public Vector3[] positions = new Vector3[0];
		public Color startColor;
		public Color endColor;
		public float startWidth;
		public float endWidth;

		public void SetVertexCount(int count) { Array.Resize(ref positions, count); }
		public void SetPosition(int index, Vector3 position) { positions[index] = position; }
		public void SetColors(Color start, Color end) { startColor = start; endColor = end; }
		public void SetWidth(float start, float end) { startWidth = start; endWidth = end; }
	}

	public sealed class AnimationClip : Object { }

	public sealed class AnimationState
	{
		public string name;
		public AnimationClip clip;
		public bool enabled;
	}

	/// <summary>Holds named states; Play marks one as playing until Stop.</summary>
	public sealed class Animation : Behaviour
	{
		private readonly List<AnimationState> states = new List<AnimationState>();

		public AnimationState this[string name]
		{
			get { return states.Find(s => s.name == name); }
		}

		public bool isPlaying { get { return states.Exists(s => s.enabled); } }

		public void AddClip(AnimationClip clip, string newName)
		{
			AnimationState state = new AnimationState();
			state.name = newName;
			state.clip = clip;
			states.Add(state);
		}

		public bool Play(string name)
		{
			AnimationState state = this[name];
			if (state == null) return false;
			state.enabled = true;
			return true;
		}

		public void Stop()
		{
			foreach (AnimationState state in states) state.enabled = false;
		}
	}

	public sealed class AudioClip : Object { }

	/// <summary>There is no sound device: playing a clip writes its name to the console.</summary>
	public sealed class AudioSource : Behaviour
	{
		public AudioClip clip;

		public bool isPlaying { get; private set; }

		public void Play()
		{
			isPlaying = clip != null;
			if (isPlaying) Console.WriteLine("(sound: " + clip.name + ")");
		}
	}

	/// <summary>Emits nothing visible; it is alive for duration seconds from the first time it is asked.</summary>
	public sealed class ParticleSystem : Component
	{
		public float duration = 1f;
		private double playedAt = double.NaN;

		public bool IsAlive()
		{
			if (double.IsNaN(playedAt)) playedAt = Engine.timeNow;
			return Engine.timeNow - playedAt < duration;
		}
	}
}
