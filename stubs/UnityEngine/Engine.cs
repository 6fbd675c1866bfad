// Stand-in for the Unity player loop (UnityEngine): the one world of objects, Unity's life-cycle order, coroutines and deferred Destroy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// What the Unity player does between the game's scripts: it holds the world, wakes and starts
	/// components, and runs each frame in Unity's order (Start, Update, coroutines, LateUpdate, OnGUI,
	/// then the Destroy calls that are due). The start and the tests drive it.
	/// </summary>
	public static class Engine
	{
		private static readonly List<GameObject> gameObjects = new List<GameObject>();
		private static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		private static readonly List<Coroutine> coroutines = new List<Coroutine>();
		private static readonly List<KeyValuePair<Object, double>> pendingDestroys = new List<KeyValuePair<Object, double>>();
		private static readonly Dictionary<string, MethodInfo[]> messageCache = new Dictionary<string, MethodInfo[]>();

		internal static double timeNow;
		internal static int frameCount;
		internal static bool quitRequested;

		/// <summary>True once Application.Quit was called and every behaviour got OnApplicationQuit.</summary>
		public static bool HasQuit { get; private set; }

		/// <summary>The text that the last frame's OnGUI calls laid out.</summary>
		public static string GuiText { get; private set; }

		/// <summary>Destroys the whole world at once and starts game time, input and saved prefs afresh.</summary>
		public static void Reset()
		{
			foreach (GameObject go in gameObjects.ToArray()) DestroyNow(go);
			gameObjects.Clear();
			behaviours.Clear();
			coroutines.Clear();
			pendingDestroys.Clear();
			timeNow = 0;
			frameCount = 0;
			Time.deltaTime = 0f;
			quitRequested = false;
			HasQuit = false;
			GuiText = string.Empty;
			Input.Reset();
			PlayerPrefs.Reload();
		}

		/// <summary>Runs one frame of deltaTime seconds.</summary>
		public static void Frame(float deltaTime)
		{
			frameCount++;
			Time.deltaTime = deltaTime;
			timeNow += deltaTime;

			RunStarts();
			foreach (MonoBehaviour behaviour in Running()) Invoke(behaviour, "Update", null);
			foreach (Coroutine routine in coroutines.ToArray())
			{
				// as in Unity, a coroutine ends with its behaviour or when its object is deactivated
				if (routine.owner.destroyed || !routine.owner.gameObject.activeInHierarchy) coroutines.Remove(routine);
				else if (routine.steppedFrame < frameCount && routine.resumeAt <= timeNow) Step(routine);
			}
			foreach (MonoBehaviour behaviour in Running()) Invoke(behaviour, "LateUpdate", null);
			GUILayout.BeginFrame();
			foreach (MonoBehaviour behaviour in Running()) Invoke(behaviour, "OnGUI", null);
			GuiText = GUILayout.EndFrame();

			foreach (KeyValuePair<Object, double> pending in pendingDestroys.ToArray())
			{
				if (pending.Value <= timeNow)
				{
					pendingDestroys.Remove(pending);
					DestroyNow(pending.Key);
				}
			}
			Input.EndFrame();

			if (quitRequested && !HasQuit)
			{
				SendToAll("OnApplicationQuit", null);
				HasQuit = true;
			}
		}

		/// <summary>Calls the method (OnApplicationPause, OnApplicationQuit) on every active behaviour.</summary>
		public static void SendToAll(string methodName, object value)
		{
			foreach (MonoBehaviour behaviour in behaviours.ToArray())
			{
				if (!behaviour.destroyed && behaviour.gameObject.activeInHierarchy) Invoke(behaviour, methodName, value);
			}
		}

		private static bool IsRunning(MonoBehaviour behaviour)
		{
			return !behaviour.destroyed && behaviour.enabled && behaviour.gameObject.activeInHierarchy;
		}

		private static IEnumerable<MonoBehaviour> Running()
		{
			foreach (MonoBehaviour behaviour in behaviours.ToArray())
			{
				if (behaviour.started && IsRunning(behaviour)) yield return behaviour;
			}
		}

		private static void RunStarts()
		{
			bool startedAny = true;
			while (startedAny)
			{
				startedAny = false;
				foreach (MonoBehaviour behaviour in behaviours.ToArray())
				{
					if (behaviour.awoken && !behaviour.started && IsRunning(behaviour))
					{
						behaviour.started = true;
						startedAny = true;
						Invoke(behaviour, "Start", null);
					}
				}
			}
		}

		internal static void Register(GameObject go) { gameObjects.Add(go); }

		internal static void Register(Component component)
		{
			MonoBehaviour behaviour = component as MonoBehaviour;
			if (behaviour != null) behaviours.Add(behaviour);
		}

		internal static void Awake(MonoBehaviour behaviour)
		{
			behaviour.awoken = true;
			Invoke(behaviour, "Awake", null);
		}

		/// <summary>Wakes, parents first, every component below go that is active and has not woken.</summary>
		internal static void AwakeHierarchy(GameObject go)
		{
			if (go.destroyed || !go.activeInHierarchy) return;
			foreach (Component c in go.components.ToArray())
			{
				MonoBehaviour behaviour = c as MonoBehaviour;
				if (behaviour != null && !behaviour.awoken && !behaviour.destroyed) Awake(behaviour);
			}
			foreach (Transform child in go.transform) AwakeHierarchy(child.gameObject);
		}

		internal static List<Component> FindComponents(Type type)
		{
			List<Component> found = new List<Component>();
			foreach (GameObject go in gameObjects)
			{
				if (go.destroyed || !go.activeInHierarchy) continue;
				foreach (Component c in go.components)
				{
					if (!c.destroyed && type.IsInstanceOfType(c)) found.Add(c);
				}
			}
			return found;
		}

		/// <summary>
		/// Calls a message method (private ones and those of base classes too) when the behaviour has
		/// one, starting it as a coroutine when it returns IEnumerator. An exception is logged and the
		/// frame goes on, as in Unity.
		/// </summary>
		internal static bool Invoke(MonoBehaviour behaviour, string methodName, object value)
		{
			MethodInfo method = FindMessage(behaviour.GetType(), methodName, value != null);
			if (method == null) return false;
			try
			{
				object[] args = method.GetParameters().Length == 1 ? new object[] { value } : null;
				IEnumerator routine = method.Invoke(behaviour, args) as IEnumerator;
				if (routine != null) behaviour.StartCoroutine(routine);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogError(e.InnerException.GetType().Name + ": " + e.InnerException.Message + "\n" + e.InnerException.StackTrace);
			}
			return true;
		}

		private static MethodInfo FindMessage(Type type, string methodName, bool hasValue)
		{
			string key = type.FullName + "." + methodName;
			MethodInfo[] candidates;
			if (!messageCache.TryGetValue(key, out candidates))
			{
				List<MethodInfo> found = new List<MethodInfo>();
				for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				{
					foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						if (m.Name == methodName && m.GetParameters().Length <= 1) found.Add(m);
					}
				}
				candidates = found.ToArray();
				messageCache[key] = candidates;
			}
			MethodInfo fallback = null;
			foreach (MethodInfo m in candidates)
			{
				if ((m.GetParameters().Length == 1) == hasValue) return m;
				if (fallback == null) fallback = m;
			}
			return fallback;
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			Coroutine coroutine = new Coroutine();
			coroutine.owner = owner;
			coroutine.routine = routine;
			Step(coroutine);
			if (!coroutine.done) coroutines.Add(coroutine);
			return coroutine;
		}

		private static void Step(Coroutine coroutine)
		{
			coroutine.steppedFrame = frameCount;
			try
			{
				if (!coroutine.routine.MoveNext())
				{
					Finish(coroutine);
					return;
				}
			}
			catch (Exception e)
			{
				Debug.LogError(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
				Finish(coroutine);
				return;
			}
			WaitForSeconds wait = coroutine.routine.Current as WaitForSeconds;
			coroutine.resumeAt = wait != null ? timeNow + wait.seconds : timeNow;
		}

		private static void Finish(Coroutine coroutine)
		{
			coroutine.done = true;
			coroutines.Remove(coroutine);
		}

		internal static void QueueDestroy(Object obj, float delay)
		{
			pendingDestroys.Add(new KeyValuePair<Object, double>(obj, timeNow + delay));
		}

		private static void DestroyNow(Object obj)
		{
			if (obj.destroyed) return;
			GameObject go = obj as GameObject;
			if (go != null)
			{
				go.destroyed = true;
				foreach (Transform child in go.transform) DestroyNow(child.gameObject);
				foreach (Component c in go.components)
				{
					c.destroyed = true;
					if (c is MonoBehaviour) behaviours.Remove((MonoBehaviour)c);
				}
				go.transform.SetParentKeepingLocal(null);
				gameObjects.Remove(go);
			}
			else if (obj is Transform)
			{
				DestroyNow(((Transform)obj).gameObject);
			}
			else
			{
				Component component = (Component)obj;
				component.destroyed = true;
				if (!component.owner.destroyed) component.owner.components.Remove(component);
				MonoBehaviour behaviour = obj as MonoBehaviour;
				if (behaviour != null) behaviours.Remove(behaviour);
			}
		}

		/// <summary>
		/// Copies a GameObject with its children and components; fields of the copies that pointed at
		/// the original's objects point at their copies.
		/// </summary>
		internal static GameObject CloneHierarchy(GameObject original)
		{
			Dictionary<Object, Object> copies = new Dictionary<Object, Object>();
			List<Component> clonedComponents = new List<Component>();
			GameObject copy = CloneObject(original, copies, clonedComponents);
			foreach (Component c in clonedComponents)
			{
				for (Type t = c.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
				{
					foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						Object value = field.GetValue(c) as Object;
						Object replacement;
						if (!ReferenceEquals(value, null) && copies.TryGetValue(value, out replacement)) field.SetValue(c, replacement);
					}
				}
			}
			return copy;
		}

		private static GameObject CloneObject(GameObject original, Dictionary<Object, Object> copies, List<Component> clonedComponents)
		{
			GameObject copy = new GameObject(original.name);
			copy.layer = original.layer;
			copy.tag = original.tag;
			copy.activeSelf = original.activeSelf;
			copy.transform.localPosition = original.transform.localPosition;
			copy.transform.localRotation = original.transform.localRotation;
			copy.transform.localScale = original.transform.localScale;
			copies[original] = copy;
			copies[original.transform] = copy.transform;
			foreach (Component c in original.components)
			{
				if (c is Transform || c.destroyed) continue;
				Component clone = (Component)c.MemberwiseCloneForEngine();
				MonoBehaviour behaviour = clone as MonoBehaviour;
				if (behaviour != null)
				{
					behaviour.awoken = false;
					behaviour.started = false;
				}
				copy.Attach(clone);
				copies[c] = clone;
				clonedComponents.Add(clone);
			}
			foreach (Transform child in original.transform)
			{
				CloneObject(child.gameObject, copies, clonedComponents).transform.SetParentKeepingLocal(copy.transform);
			}
			return copy;
		}
	}
}
