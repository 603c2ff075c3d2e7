// Stand-in for Unity's engine (UnityEngine), not Unity. Host is the stand-in-only entry point that the host
// (example/ and the tests) drives: the frame loop, the scene's lists and the stand-in's settings. Unity itself
// has no such class; the rest of this file is the engine work behind the ordinary API (messages, Instantiate, Destroy).
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	public static class Host {
		public static float DeltaTime = 1f / 60f;
		public static int FrameCount { get; private set; }
		public static string PlayerPrefsFile = Environment.GetEnvironmentVariable("PLAYERPREFS_FILE") ?? "playerprefs.json";
		public static string ResourcesFolder = Path.Combine(AppContext.BaseDirectory, "Resources");
		public static Dictionary<string, string> UrlFolders = new Dictionary<string, string>();
		public static List<string> OpenedUrls = new List<string>();
		public static List<string> PlayedSounds = new List<string>();
		public static List<string> Exceptions = new List<string>();
		public static bool Quiet;

		internal static double time;
		internal static bool inFrame;
		internal static int screenWidth = 640, screenHeight = 1136;
		internal static Vector2? touch;
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> scripts = new List<MonoBehaviour>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<GameObject> prefabs = new List<GameObject>();
		static readonly List<Object> toDestroy = new List<Object>();
		static readonly List<(Object obj, double at)> delayed = new List<(Object, double)>();
		static readonly ConcurrentQueue<Action> later = new ConcurrentQueue<Action>();
		static readonly Dictionary<(Type, string, bool), MethodInfo> methods = new Dictionary<(Type, string, bool), MethodInfo>();

		/// <summary>One frame: Later actions, Start, Update, coroutines, LateUpdate, then the frame's Destroys.</summary>
		public static void Frame() {
			inFrame = true;
			for (int n = later.Count; n > 0 && later.TryDequeue(out Action a); n--) {
				try { a(); } catch (Exception e) { Report(e); }
			}
			for (int i = 0; i < scripts.Count; i++) {
				MonoBehaviour s = scripts[i];
				if (!s.started && s.awoken && s.enabledValue && !s.destroyed && s.go.activeInHierarchy) {
					s.started = true;
					Send(s, "Start", null, false);
				}
			}
			Each("Update");
			foreach (Coroutine co in coroutines.ToArray()) co.Resume();
			coroutines.RemoveAll(c => c.done);
			Each("LateUpdate");
			for (int i = delayed.Count - 1; i >= 0; i--)
				if (delayed[i].at <= time + 1e-6) { Destroy(delayed[i].obj, 0f); delayed.RemoveAt(i); }
			while (toDestroy.Count > 0) {
				Object[] batch = toDestroy.ToArray();
				toDestroy.Clear();
				foreach (Object o in batch) DestroyNow(o);
			}
			objects.RemoveAll(o => o.destroyed);
			scripts.RemoveAll(s => s.destroyed);
			FrameCount++;
			time += DeltaTime;
			inFrame = false;
		}
		// Between frames, the host's calls count as part of the frame just ended (as Unity's input handling does).
		internal static int CurrentFrame { get { return inFrame ? FrameCount : FrameCount - 1; } }
		public static void Frames(int n) { for (int i = 0; i < n; i++) Frame(); }

		/// <summary>Empties the scene, prefabs, queues, touches and lists; PlayerPrefs are read again from PlayerPrefsFile.</summary>
		public static void Reset() {
			foreach (GameObject g in objects.Concat(prefabs)) foreach (GameObject o in Subtree(g)) MarkDestroyed(o);
			objects.Clear(); scripts.Clear(); coroutines.Clear(); prefabs.Clear(); toDestroy.Clear(); delayed.Clear();
			while (later.TryDequeue(out _)) { }
			touch = null;
			OpenedUrls.Clear(); PlayedSounds.Clear(); Exceptions.Clear();
			FrameCount = 0;
			time = 0;
			SetScreen(640, 1136);
			PlayerPrefs.Load();
		}

		/// <summary>Runs the action on the main thread at the start of the next Frame() (may be called from any thread).</summary>
		public static void Later(Action a) { later.Enqueue(a); }

		/// <summary>An object outside the scene: no messages, not found by Find. Objects parented under it join the prefab.</summary>
		public static GameObject Prefab(string name) {
			GameObject g = new GameObject(name, false);
			prefabs.Add(g);
			return g;
		}
		/// <summary>Every live scene object, active or not, in creation order.</summary>
		public static List<GameObject> Objects() { return objects.FindAll(o => !o.destroyed); }
		public static void SetScreen(int width, int height) { screenWidth = width; screenHeight = height; }
		public static void Touch(float x, float y) { touch = new Vector2(x, y); }
		public static void EndTouch() { touch = null; }

		// ---- the engine work behind the ordinary API ----

		internal static void Report(Exception e) {
			if (e is TargetInvocationException t && t.InnerException != null) e = t.InnerException;
			Exceptions.Add(e.ToString());
			Console.Error.WriteLine("Exception: " + e);
		}

		internal static List<GameObject> Subtree(GameObject g) {
			List<GameObject> list = new List<GameObject> { g };
			for (int i = 0; i < list.Count; i++) foreach (Transform c in list[i].transformValue.children) list.Add(c.go);
			return list;
		}

		internal static void Register(GameObject g) {
			g.inScene = true;
			objects.Add(g);
			foreach (Component c in g.components) if (c is MonoBehaviour mb) scripts.Add(mb);
		}

		/// <summary>Moves a subtree into or out of the scene (parented under a prefab, or a prefab's clone going live).</summary>
		internal static void Move(GameObject g, bool toScene) {
			foreach (GameObject o in Subtree(g)) {
				if (toScene) { Register(o); continue; }
				o.inScene = false;
				objects.Remove(o);
				foreach (Component c in o.components) if (c is MonoBehaviour mb) { scripts.Remove(mb); StopCoroutines(mb); }
			}
		}

		/// <summary>The subtree's activeInHierarchy changed: Awake/OnEnable, or OnDisable and its coroutines stopped.</summary>
		internal static void ActiveChanged(GameObject g, bool nowActive) {
			foreach (GameObject o in Subtree(g)) {
				if (nowActive && !o.activeInHierarchy) continue;
				foreach (Component c in o.components.ToArray()) {
					if (c.destroyed || !(c is Behaviour b)) continue;
					if (nowActive) Wake(b);
					else {
						Disable(b);
						if (b is MonoBehaviour mb) StopCoroutines(mb);
					}
				}
			}
		}

		internal static void Wake(Component c) {
			if (!(c is Behaviour b)) return;
			if (!b.awoken) {
				b.awoken = true;
				if (b is MonoBehaviour mb) Send(mb, "Awake", null, false);
			}
			if (b.enabledValue && !b.destroyed && b.go.activeInHierarchy) Enable(b);
		}
		internal static void Enable(Behaviour b) {
			if (b.onEnableDone) return;
			b.onEnableDone = true;
			if (b is MonoBehaviour mb) Send(mb, "OnEnable", null, false);
		}
		internal static void Disable(Behaviour b) {
			if (!b.onEnableDone) return;
			b.onEnableDone = false;
			if (b is MonoBehaviour mb) Send(mb, "OnDisable", null, false);
		}

		static void Each(string message) {
			foreach (MonoBehaviour s in scripts.ToArray())
				if (s.started && s.enabledValue && !s.destroyed && s.go.activeInHierarchy) Send(s, message, null, false);
		}

		/// <summary>The message method of that name declared on the script's classes, public or private.</summary>
		internal static MethodInfo FindMethod(Type type, string name, bool hasArg) {
			if (methods.TryGetValue((type, name, hasArg), out MethodInfo found)) return found;
			for (Type t = type; found == null && t != typeof(MonoBehaviour) && t != null; t = t.BaseType) {
				MethodInfo[] ms = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.Where(m => m.Name == name && m.GetParameters().Length <= 1).ToArray();
				found = ms.FirstOrDefault(m => m.GetParameters().Length == (hasArg ? 1 : 0)) ?? ms.FirstOrDefault();
			}
			return methods[(type, name, hasArg)] = found;
		}

		/// <summary>Calls the message; an exception it throws is logged (as Unity does). False when there is no such method.</summary>
		internal static bool Send(MonoBehaviour target, string name, object value, bool hasValue) {
			MethodInfo m = FindMethod(target.GetType(), name, hasValue);
			if (m == null) return false;
			ParameterInfo[] ps = m.GetParameters();
			object[] args = null;
			if (ps.Length == 1) {
				Type pt = ps[0].ParameterType;
				args = new[] { hasValue ? value : pt.IsValueType ? Activator.CreateInstance(pt) : null };
			}
			try {
				if (m.Invoke(target, args) is IEnumerator routine) target.StartCoroutine(routine);
			} catch (Exception e) { Report(e); }
			return true;
		}

		internal static void StopCoroutines(MonoBehaviour owner) {
			foreach (Coroutine co in coroutines) if (ReferenceEquals(co.owner, owner)) co.done = true;
		}

		/// <summary>Instantiate: a top-level copy of the whole tree, "name(Clone)", fields copied with references inside the tree pointing at the copies.</summary>
		internal static Object Clone(Object original) {
			GameObject src = original as GameObject ?? (original as Component)?.go;
			if (original == null || src == null) throw new ArgumentException("The Object you want to instantiate is null or not a GameObject/Component.");
			Dictionary<object, Object> map = new Dictionary<object, Object>(ReferenceEqualityComparer.Instance);
			GameObject root = CloneTree(src, null, map);
			root.name = src.name + "(Clone)";
			foreach (KeyValuePair<object, Object> pair in map.ToArray())
				if (pair.Key is Component c && !(c is Transform)) CopyFields(c, (Component)pair.Value, map);
			Move(root, true);
			if (root.activeInHierarchy) ActiveChanged(root, true);
			return map[original];
		}

		static GameObject CloneTree(GameObject src, Transform parent, Dictionary<object, Object> map) {
			GameObject g = new GameObject(src.name, false);
			g.activeSelfValue = src.activeSelfValue;
			map[src] = g;
			map[src.transformValue] = g.transformValue;
			Transform t = g.transformValue;
			t.localPosition = src.transformValue.localPosition;
			t.localRotation = src.transformValue.localRotation;
			t.localScale = src.transformValue.localScale;
			if (parent is not null) { t.parentValue = parent; parent.children.Add(t); }
			foreach (Component c in src.components) {
				if (c is Transform || c.destroyed) continue;
				Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
				copy.go = g;
				g.components.Add(copy);
				map[c] = copy;
			}
			foreach (Transform child in src.transformValue.children) CloneTree(child.go, t, map);
			return g;
		}

		// Every instance field of the script's own classes (down to MonoBehaviour), as Unity's serialisation copies them.
		static void CopyFields(Component src, Component dst, Dictionary<object, Object> map) {
			for (Type t = src.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!typeof(Delegate).IsAssignableFrom(f.FieldType)) f.SetValue(dst, Remap(f.GetValue(src), map));
			if (src is Behaviour b) ((Behaviour)dst).enabledValue = b.enabledValue;
		}

		// Arrays and lists are copied (each clone gets its own), references into the cloned tree point at the clones.
		static object Remap(object v, Dictionary<object, Object> map) {
			if (v is Object o) return map.TryGetValue(o, out Object r) ? r : o;
			if (v is Array a && a.Rank == 1) {
				Array copy = (Array)a.Clone();
				if (!a.GetType().GetElementType().IsValueType)
					for (int i = 0; i < a.Length; i++) copy.SetValue(Remap(a.GetValue(i), map), i);
				return copy;
			}
			if (v is IList list && v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>)) {
				IList copy = (IList)Activator.CreateInstance(v.GetType());
				foreach (object e in list) copy.Add(Remap(e, map));
				return copy;
			}
			return v;
		}

		internal static void Destroy(Object obj, float t) {
			if (obj == null || obj.pendingDestroy) return;
			if (obj is Transform) { Debug.LogError("Can't destroy Transform component of '" + obj.name + "'."); return; }
			if (t > 0f) { delayed.Add((obj, time + t)); return; }
			obj.pendingDestroy = true;
			toDestroy.Add(obj);
		}

		// End of frame: OnDisable, OnDestroy, then the object leaves its parent and compares equal to null.
		static void DestroyNow(Object o) {
			if (o.destroyed) return;
			if (o is GameObject g) {
				List<GameObject> sub = Subtree(g);
				foreach (GameObject s in sub) foreach (Component c in s.components.ToArray()) if (c is Behaviour b) Disable(b);
				foreach (GameObject s in sub)
					foreach (Component c in s.components.ToArray())
						if (c is MonoBehaviour mb && mb.awoken && !mb.destroyed) Send(mb, "OnDestroy", null, false);
				foreach (GameObject s in sub) MarkDestroyed(s);
				g.transformValue.parentValue?.children.Remove(g.transformValue);
			} else if (o is Component c) {
				if (c is Behaviour b) Disable(b);
				if (c is MonoBehaviour mb && mb.awoken) Send(mb, "OnDestroy", null, false);
				MarkDestroyed(c);
				c.go.components.Remove(c);
			} else o.destroyed = true;
		}

		static void MarkDestroyed(Object o) {
			o.destroyed = true;
			if (o is MonoBehaviour mb) StopCoroutines(mb);
			if (o is GameObject g) foreach (Component c in g.components) MarkDestroyed(c);
		}
	}
}
