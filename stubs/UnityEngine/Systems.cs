// Stand-in for the Unity engine (UnityEngine): time, input, screen, application, logging, physics raycasts, PlayerPrefs and immediate-mode GUI.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public static class Time
	{
		public static float deltaTime { get; internal set; }
		public static float time { get { return (float)Engine.timeNow; } }
	}

	/// <summary>
	/// Only Escape exists here, whereas Unity's KeyCode names every key and button.
	/// </summary>
	public enum KeyCode { Escape }

	/// <summary>The current frame's input, which the start sets through SetMouse and PressKey.</summary>
	public static class Input
	{
		private static bool mouseHeld;
		private static bool mouseHeldLastFrame;
		private static readonly HashSet<string> keysDown = new HashSet<string>();

		public static Vector3 mousePosition { get; private set; }

		/// <summary>Where the pointer is this frame and whether button 0 is held.</summary>
		public static void SetMouse(Vector3 position, bool held)
		{
			mousePosition = position;
			mouseHeld = held;
		}

		/// <summary>The key goes down for the next frame only.</summary>
		public static void PressKey(string name) { keysDown.Add(name.ToLowerInvariant()); }

		/// <summary>
		/// Only button 0 is simulated, so buttons 1 and 2, which Unity reports, always read as up.
		/// </summary>
		public static bool GetMouseButtonDown(int button) { return button == 0 && mouseHeld && !mouseHeldLastFrame; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && !mouseHeld && mouseHeldLastFrame; }
		public static bool GetMouseButton(int button) { return button == 0 && mouseHeld; }
		/// <summary>
		/// PressKey stores names in lower case, so only a lower-case name can match; an unknown
		/// name gives false, while Unity throws an ArgumentException for it.
		/// </summary>
		public static bool GetKeyDown(string name) { return keysDown.Contains(name); }
		public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key.ToString().ToLowerInvariant()); }

		internal static void EndFrame()
		{
			mouseHeldLastFrame = mouseHeld;
			keysDown.Clear();
		}

		internal static void Reset()
		{
			mouseHeld = false;
			mouseHeldLastFrame = false;
			mousePosition = Vector3.zero;
			keysDown.Clear();
		}
	}

	public static class Screen
	{
		/// <summary>
		/// Fixed at 800 by 600 pixels, whereas Unity reports the real screen or window size.
		/// </summary>
		public static int width { get { return 800; } }
		public static int height { get { return 600; } }
	}

	public static class Application
	{
		/// <summary>Every behaviour gets OnApplicationQuit at the end of this frame, then the player stops.</summary>
		public static void Quit() { Engine.quitRequested = true; }
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
		public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
		public static void LogError(object message) { Console.WriteLine("Error: " + message); }
	}

	public struct RaycastHit
	{
		public Vector3 point;
		public float distance;
		public Collider collider;
	}

	public static class LayerMask
	{
		// Unity's built-in layers, then the project's own user layer.
		private static readonly string[] layerNames = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "Tiles" };

		public static int NameToLayer(string layerName) { return Array.IndexOf(layerNames, layerName); }
	}

	public static class Physics
	{
		/// <summary>The nearest enabled, active collider on a layer in layerMask that the ray meets within distance.</summary>
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask)
		{
			hitInfo = new RaycastHit();
			bool hitAny = false;
			foreach (Collider collider in (Collider[])Object.FindObjectsOfType(typeof(Collider)))
			{
				if (!collider.enabled || (layerMask & (1 << collider.gameObject.layer)) == 0) continue;
				float enter;
				if (IntersectBox(ray, collider.bounds, out enter) && enter <= distance && (!hitAny || enter < hitInfo.distance))
				{
					hitAny = true;
					hitInfo.distance = enter;
					hitInfo.point = ray.GetPoint(enter);
					hitInfo.collider = collider;
				}
			}
			return hitAny;
		}

		private static bool IntersectBox(Ray ray, Bounds box, out float enter)
		{
			// Since near starts at 0, a ray that begins inside a box hits it at distance 0, while
			// Unity's raycast skips colliders the ray starts inside; the test is also against the
			// axis-aligned bounds, not the collider's shape.
			float near = 0f, far = float.PositiveInfinity;
			float[] origin = { ray.origin.x, ray.origin.y, ray.origin.z };
			float[] direction = { ray.direction.x, ray.direction.y, ray.direction.z };
			float[] min = { box.min.x, box.min.y, box.min.z };
			float[] max = { box.max.x, box.max.y, box.max.z };
			for (int axis = 0; axis < 3; axis++)
			{
				if (Math.Abs(direction[axis]) < 1e-8f)
				{
					if (origin[axis] < min[axis] || origin[axis] > max[axis])
					{
						enter = 0f;
						return false;
					}
					continue;
				}
				float t1 = (min[axis] - origin[axis]) / direction[axis];
				float t2 = (max[axis] - origin[axis]) / direction[axis];
				near = Math.Max(near, Math.Min(t1, t2));
				far = Math.Min(far, Math.Max(t1, t2));
			}
			enter = near;
			return near <= far;
		}
	}

	/// <summary>
	/// Kept in a plain text file, a "key=type:value" line each: PLAYERPREFS_FILE names it, else
	/// PlayerPrefs.txt in the working folder.
	/// </summary>
	public static class PlayerPrefs
	{
		private static Dictionary<string, string> values;

		private static string FilePath
		{
			get
			{
				string path = Environment.GetEnvironmentVariable("PLAYERPREFS_FILE");
				return string.IsNullOrEmpty(path) ? "PlayerPrefs.txt" : path;
			}
		}

		internal static void Reload() { values = null; }

		private static Dictionary<string, string> Values
		{
			get
			{
				if (values == null)
				{
					values = new Dictionary<string, string>();
					if (File.Exists(FilePath))
					{
						foreach (string line in File.ReadAllLines(FilePath))
						{
							int split = line.IndexOf('=');
							if (split > 0) values[line.Substring(0, split)] = line.Substring(split + 1);
						}
					}
				}
				return values;
			}
		}

		private static void Set(string key, string typedValue)
		{
			Values[key] = typedValue;
			List<string> lines = new List<string>();
			foreach (KeyValuePair<string, string> pair in Values) lines.Add(pair.Key + "=" + pair.Value);
			File.WriteAllLines(FilePath, lines);
		}

		private static string Get(string key, string type)
		{
			string typedValue;
			if (Values.TryGetValue(key, out typedValue) && typedValue.StartsWith(type + ":")) return typedValue.Substring(type.Length + 1);
			return null;
		}

		public static int GetInt(string key, int defaultValue)
		{
			string value = Get(key, "int");
			return value == null ? defaultValue : int.Parse(value, CultureInfo.InvariantCulture);
		}

		public static float GetFloat(string key, float defaultValue)
		{
			string value = Get(key, "float");
			return value == null ? defaultValue : float.Parse(value, CultureInfo.InvariantCulture);
		}

		public static void SetInt(string key, int value) { Set(key, "int:" + value.ToString(CultureInfo.InvariantCulture)); }
		public static void SetFloat(string key, float value) { Set(key, "float:" + value.ToString("R", CultureInfo.InvariantCulture)); }
	}

	public sealed class GUIStyleState
	{
		public Color textColor = Color.white;
	}

	public sealed class GUIStyle
	{
		public GUIStyleState normal = new GUIStyleState();

		public GUIStyle() { }
		public GUIStyle(GUIStyle other) { normal.textColor = other.normal.textColor; }
	}

	public sealed class GUISkin
	{
		public GUIStyle label = new GUIStyle();
	}

	public static class GUI
	{
		private static readonly GUISkin defaultSkin = new GUISkin();

		public static GUISkin skin { get { return defaultSkin; } }
	}

	public sealed class GUILayoutOption { }

	/// <summary>Lays the frame's labels out as text: a line each, or one line for a horizontal group.</summary>
	public static class GUILayout
	{
		private static readonly StringBuilder frameText = new StringBuilder();
		private static readonly List<string> line = new List<string>();
		private static int horizontalDepth;

		internal static void BeginFrame()
		{
			frameText.Clear();
			line.Clear();
			horizontalDepth = 0;
		}

		internal static string EndFrame()
		{
			FlushLine();
			return frameText.ToString();
		}

		private static void FlushLine()
		{
			if (line.Count > 0) frameText.AppendLine(string.Join("   ", line));
			line.Clear();
		}

		/// <summary>
		/// The width is ignored, while Unity's GUILayout.Width fixes the element's width.
		/// </summary>
		public static GUILayoutOption Width(float width) { return new GUILayoutOption(); }

		public static void Label(string text, params GUILayoutOption[] options)
		{
			line.Add(text);
			if (horizontalDepth == 0) FlushLine();
		}

		/// <summary>A label drawn in a colour other than the skin's is marked with that colour.</summary>
		public static void Label(string text, GUIStyle style, params GUILayoutOption[] options)
		{
			Label(style.normal.textColor == GUI.skin.label.normal.textColor ? text : text + " [" + style.normal.textColor + "]", options);
		}

		public static void BeginHorizontal(params GUILayoutOption[] options)
		{
			FlushLine();
			horizontalDepth++;
		}

		public static void EndHorizontal()
		{
			horizontalDepth--;
			FlushLine();
		}

		public static void BeginArea(Rect screenRect) { FlushLine(); }
		public static void EndArea() { FlushLine(); }
	}
}
