// Stand-in for Unity's engine (UnityEngine), not Unity: objects, the object tree, components and scripts.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public class Object {
		string objName;
		internal bool destroyed, pendingDestroy;

		public string name {
			get { return this is Component c ? c.gameObject.objName : objName; }
			set { if (this is Component c) c.gameObject.objName = value; else objName = value; }
		}

		// Unity's "fake null": a destroyed object compares equal to null.
		public static bool operator ==(Object x, Object y) {
			if ((object)x == null) return (object)y == null || y.destroyed;
			if ((object)y == null) return x.destroyed;
			return ReferenceEquals(x, y);
		}
		public static bool operator !=(Object x, Object y) { return !(x == y); }
		public static implicit operator bool(Object o) { return o != null; }
		public override bool Equals(object other) { return other == null ? destroyed : ReferenceEquals(this, other); }
		public override int GetHashCode() { return base.GetHashCode(); }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		public static Object Instantiate(Object original) { return Host.Clone(original); }
		/// <summary>Destroys the object (a GameObject with its children, or a component) at the end of the frame, or t seconds later.</summary>
		public static void Destroy(Object obj, float t = 0f) { Host.Destroy(obj, t); }
		/// <summary>Nothing to do here: the stand-in never loads another scene.</summary>
		public static void DontDestroyOnLoad(Object target) { }
	}

	public sealed class GameObject : Object {
		internal readonly List<Component> components = new List<Component>();
		internal bool activeSelfValue = true, inScene;
		internal readonly Transform transformValue;

		public GameObject(string name) : this(name, true) { }
		internal GameObject(string name, bool scene) {
			this.name = name;
			transformValue = new Transform();
			transformValue.go = this;
			components.Add(transformValue);
			if (scene) Host.Register(this);
		}

		public Transform transform { get { return transformValue; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return activeSelfValue; } }
		public bool activeInHierarchy {
			get { return inScene && activeSelfValue && (transformValue.parentValue is null || transformValue.parentValue.go.activeInHierarchy); }
		}

		public void SetActive(bool value) {
			if (activeSelfValue == value) return;
			bool was = activeInHierarchy;
			activeSelfValue = value;
			if (was != activeInHierarchy) Host.ActiveChanged(this, !was);
		}

		/// <summary>The first component of the type (or a subclass), or null.</summary>
		public Component GetComponent(Type type) {
			foreach (Component c in components) if (type.IsInstanceOfType(c)) return c;
			return null;
		}
		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) {
			List<T> found = new List<T>();
			foreach (GameObject g in Host.Subtree(this))
				if (includeInactive || g.activeInHierarchy)
					foreach (Component c in g.components) if (c is T t) found.Add(t);
			return found.ToArray();
		}
		/// <summary>The first such component on this object or an active one below it, or null.</summary>
		public T GetComponentInChildren<T>() {
			T[] all = GetComponentsInChildren<T>();
			return all.Length > 0 ? all[0] : default(T);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		/// <summary>Adds a component; on an active scene object its Awake and OnEnable run at once (Start waits for the next frame).</summary>
		public Component AddComponent(Type type) {
			if (type == typeof(Transform)) return transformValue;
			Component c = (Component)Activator.CreateInstance(type, true);
			c.go = this;
			components.Add(c);
			if (inScene && c is MonoBehaviour mb) Host.scripts.Add(mb);
			if (activeInHierarchy) Host.Wake(c);
			return c;
		}

		public void SendMessage(string methodName) { SendMessage(methodName, null, false, SendMessageOptions.DontRequireReceiver); }
		public void SendMessage(string methodName, object value, SendMessageOptions options = SendMessageOptions.DontRequireReceiver) {
			SendMessage(methodName, value, true, options);
		}
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, false, options); }
		/// <summary>Calls the method of that name (public or private) on every script of an active object.</summary>
		void SendMessage(string methodName, object value, bool hasValue, SendMessageOptions options) {
			bool received = false;
			if (activeInHierarchy)
				foreach (Component c in components.ToArray())
					if (c is MonoBehaviour mb && Host.Send(mb, methodName, value, hasValue)) received = true;
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		/// <summary>The first active scene object of that name.</summary>
		public static GameObject Find(string name) {
			foreach (GameObject g in Host.objects) if (!g.destroyed && g.name == name && g.activeInHierarchy) return g;
			return null;
		}
	}

	public class Component : Object {
		internal GameObject go;
		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go.transformValue; } }
		public Component GetComponent(Type type) { return go.GetComponent(type); }
		public T GetComponent<T>() { return go.GetComponent<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return go.GetComponentsInChildren<T>(includeInactive); }
		public T GetComponentInChildren<T>() { return go.GetComponentInChildren<T>(); }
	}

	public class Behaviour : Component {
		internal bool enabledValue = true, awoken, onEnableDone;
		public bool enabled {
			get { return enabledValue; }
			set {
				if (enabledValue == value) return;
				enabledValue = value;
				if (go.activeInHierarchy && awoken) {
					if (value) Host.Enable(this); else Host.Disable(this);
				}
			}
		}
	}

	public class MonoBehaviour : Behaviour {
		internal bool started;

		public MonoBehaviour() { }

		/// <summary>Runs the routine up to its first yield now, then resumes it each frame once what it waits for is done.</summary>
		public Coroutine StartCoroutine(IEnumerator routine) {
			if (!go.activeInHierarchy) {
				Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine(this, routine);
			Host.coroutines.Add(co);
			co.Step();
			return co;
		}
		/// <summary>Starts the IEnumerator method of that name (public or private, no arguments) as a coroutine.</summary>
		public Coroutine StartCoroutine(string methodName) {
			MethodInfo m = Host.FindMethod(GetType(), methodName, false);
			if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType)) {
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			return StartCoroutine((IEnumerator)m.Invoke(this, null));
		}
		public void StopAllCoroutines() { Host.StopCoroutines(this); }

		public static void print(object message) { Debug.Log(message); }
	}

	public class Transform : Component, IEnumerable {
		internal Transform parentValue;
		internal readonly List<Transform> children = new List<Transform>();
		Vector3 localPos, localScl = Vector3.one;
		Quaternion localRot = Quaternion.identity;

		internal Transform() { }

		public Vector3 localPosition { get { return localPos; } set { localPos = value; } }
		public Quaternion localRotation { get { return localRot; } set { localRot = value; } }
		public Vector3 localScale { get { return localScl; } set { localScl = value; } }
		public Vector3 localEulerAngles {
			get { return localRot.eulerAngles; }
			set { localRot = Quaternion.Euler(value); }
		}

		/// <summary>World position: the parents' scale, rotation and position applied.</summary>
		public Vector3 position {
			get { return parentValue is null ? localPos : parentValue.TransformPoint(localPos); }
			set { localPos = parentValue is null ? value : parentValue.InverseTransformPoint(value); }
		}
		public Quaternion rotation {
			get { return parentValue is null ? localRot.Normalized() : (parentValue.rotation * localRot.Normalized()).Normalized(); }
			set { localRot = parentValue is null ? value : (Quaternion.Inverse(parentValue.rotation) * value).Normalized(); }
		}
		public Vector3 eulerAngles {
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler(value); }
		}
		public Vector3 lossyScale {
			get { return parentValue is null ? localScl : Vector3.Scale(parentValue.lossyScale, localScl); }
		}

		public Vector3 TransformPoint(Vector3 p) {
			Vector3 q = localRot * Vector3.Scale(localScl, p) + localPos;
			return parentValue is null ? q : parentValue.TransformPoint(q);
		}
		public Vector3 InverseTransformPoint(Vector3 p) {
			if (parentValue is not null) p = parentValue.InverseTransformPoint(p);
			Vector3 q = Quaternion.Inverse(localRot) * (p - localPos);
			return new Vector3(Div(q.x, localScl.x), Div(q.y, localScl.y), Div(q.z, localScl.z));
		}
		static float Div(float a, float b) { return b == 0f ? 0f : a / b; }

		/// <summary>Turns around a local axis, in degrees.</summary>
		public void Rotate(Vector3 axis, float angle) { localRot = localRot * Quaternion.AngleAxis(angle, axis); }

		/// <summary>Setting the parent keeps the world position, rotation and scale.</summary>
		public Transform parent {
			get { return parentValue; }
			set {
				if (ReferenceEquals(value, parentValue)) return;
				for (Transform t = value; t is not null; t = t.parentValue)
					if (ReferenceEquals(t, this)) { Debug.LogError("Can't make a transform the child of its own child"); return; }
				Vector3 wp = position, ws = lossyScale;
				Quaternion wr = rotation;
				bool was = go.activeInHierarchy;
				if (parentValue is not null) parentValue.children.Remove(this);
				parentValue = value;
				if (value is not null) value.children.Add(this);
				localPos = value is null ? wp : value.InverseTransformPoint(wp);
				localRot = value is null ? wr : (Quaternion.Inverse(value.rotation) * wr).Normalized();
				Vector3 ps = value is null ? Vector3.one : value.lossyScale;
				localScl = new Vector3(Div(ws.x, ps.x), Div(ws.y, ps.y), Div(ws.z, ps.z));
				if (value is not null && value.go.inScene != go.inScene) Host.Move(go, value.go.inScene);
				if (was != go.activeInHierarchy) Host.ActiveChanged(go, !was);
			}
		}
		public int childCount { get { return children.Count; } }
		public Transform GetChild(int index) { return children[index]; }
		/// <summary>The direct child of that name, inactive ones included ("a/b" walks down); null if none.</summary>
		public Transform FindChild(string name) {
			Transform t = this;
			foreach (string part in name.Split('/')) {
				Transform next = null;
				foreach (Transform c in t.children) if (c.name == part) { next = c; break; }
				if (next is null) return null;
				t = next;
			}
			return t;
		}
		/// <summary>Unparents every child now (keeping their world placement).</summary>
		public void DetachChildren() { foreach (Transform c in children.ToArray()) c.parent = null; }
		public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }
	}
}
