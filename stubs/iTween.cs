// Stand-in for iTween (Bob Berkebile's tweening library): a small working replacement, not the library.
// Each call adds an iTween component to the target that moves, rotates or scales it frame by frame
// (Time.deltaTime) over "time" after "delay" with the ease type, then sends "oncomplete" with
// "oncompleteparams" to "oncompletetarget" (default: the tweened object). Keys are case-insensitive.
// A new tween of the same kind on an object replaces the running one; a destroyed object's tween just stops.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class iTween : MonoBehaviour {
	/// <summary>
	/// Fewer ease types than iTween, which also has quart, quint, circ, bounce, elastic and punch
	/// eases; such a name given as a string matches no member here and Launch falls back to linear.
	/// </summary>
	public enum EaseType {
		easeInQuad, easeOutQuad, easeInOutQuad, easeInCubic, easeOutCubic, easeInOutCubic,
		easeInSine, easeOutSine, easeInOutSine, easeInExpo, easeOutExpo, easeInOutExpo,
		linear, spring, easeInBack, easeOutBack, easeInOutBack
	}

	enum Kind { Move, Rotate, Scale }

	static readonly List<iTween> running = new List<iTween>();

	Kind kind;
	bool by, isLocal, begun, done;
	Dictionary<string, object> args;
	float duration, delay, elapsed;
	EaseType ease;
	Vector3 from, to;

	public static Hashtable Hash(params object[] args) {
		Hashtable h = new Hashtable();
		for (int i = 0; i + 1 < args.Length; i += 2) h[args[i]] = args[i + 1];
		return h;
	}

	public static void MoveTo(GameObject target, Hashtable args) { Launch(target, args, Kind.Move, false); }
	public static void MoveTo(GameObject target, Vector3 position, float time) { MoveTo(target, Hash("position", position, "time", time)); }
	public static void MoveBy(GameObject target, Hashtable args) { Launch(target, args, Kind.Move, true); }
	public static void MoveBy(GameObject target, Vector3 amount, float time) { MoveBy(target, Hash("amount", amount, "time", time)); }
	public static void RotateTo(GameObject target, Hashtable args) { Launch(target, args, Kind.Rotate, false); }
	public static void RotateTo(GameObject target, Vector3 rotation, float time) { RotateTo(target, Hash("rotation", rotation, "time", time)); }
	public static void RotateBy(GameObject target, Hashtable args) { Launch(target, args, Kind.Rotate, true); }
	public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, args, Kind.Scale, false); }
	public static void ScaleTo(GameObject target, Vector3 scale, float time) { ScaleTo(target, Hash("scale", scale, "time", time)); }
	public static void ScaleBy(GameObject target, Hashtable args) { Launch(target, args, Kind.Scale, true); }

	public static void Stop() { foreach (iTween t in running.ToArray()) t.Finish(); }
	public static void Stop(GameObject target) { foreach (iTween t in running.ToArray()) if (t != null && t.gameObject == target) t.Finish(); }

	/// <summary>
	/// Only time, delay, islocal, easetype, the target value keys, x, y, z and the oncomplete keys
	/// are read; iTween keys such as speed, looptype, onstart, onupdate or path are ignored here.
	/// </summary>
	static void Launch(GameObject target, Hashtable hash, Kind kind, bool by) {
		if (target == null) return;
		Dictionary<string, object> a = new Dictionary<string, object>();
		foreach (DictionaryEntry e in hash) a[e.Key.ToString().ToLowerInvariant()] = e.Value;
		running.RemoveAll(t => t == null || t.done);
		foreach (iTween t in running.ToArray()) if (t.gameObject == target && t.kind == kind) t.Finish();
		iTween tw = target.AddComponent(typeof(iTween)) as iTween;
		tw.kind = kind;
		tw.by = by;
		tw.args = a;
		tw.duration = Num(a, "time", 1f);
		tw.delay = Num(a, "delay", 0f);
		tw.isLocal = a.ContainsKey("islocal") && Convert.ToBoolean(a["islocal"]);
		tw.ease = EaseType.easeOutExpo;
		object et;
		if (a.TryGetValue("easetype", out et) && et != null) {
			EaseType parsed;
			if (et is EaseType) tw.ease = (EaseType)et;
			else tw.ease = Enum.TryParse(et.ToString(), true, out parsed) ? parsed : EaseType.linear;
		}
		running.Add(tw);
	}

	static float Num(Dictionary<string, object> a, string key, float def) {
		object v;
		return a.TryGetValue(key, out v) && v != null ? Convert.ToSingle(v) : def;
	}

	Vector3 Current {
		get {
			Transform t = transform;
			switch (kind) {
				case Kind.Move: return isLocal ? t.localPosition : t.position;
				case Kind.Rotate: return isLocal ? t.localEulerAngles : t.rotation.eulerAngles;
				default: return t.localScale;
			}
		}
		set {
			Transform t = transform;
			switch (kind) {
				case Kind.Move: if (isLocal) t.localPosition = value; else t.position = value; break;
				case Kind.Rotate: if (isLocal) t.localEulerAngles = value; else t.rotation = Quaternion.Euler(value); break;
				default: t.localScale = value; break;
			}
		}
	}

	// Start and end values are read when the tween begins (after its delay), as iTween does.
	void Begin() {
		begun = true;
		from = Current;
		string key = by ? "amount" : kind == Kind.Move ? "position" : kind == Kind.Rotate ? "rotation" : "scale";
		object v;
		Vector3 end = from, amount = Vector3.zero;
		if (Arg(key, out v)) {
			if (v is Transform) { Transform tr = (Transform)v; v = kind == Kind.Move ? (isLocal ? tr.localPosition : tr.position) : kind == Kind.Rotate ? tr.rotation.eulerAngles : tr.localScale; }
			if (by) amount = (Vector3)v; else end = (Vector3)v;
		}
		if (by) {
			if (Arg("x", out v)) amount.x = Convert.ToSingle(v);
			if (Arg("y", out v)) amount.y = Convert.ToSingle(v);
			if (Arg("z", out v)) amount.z = Convert.ToSingle(v);
			end = kind == Kind.Scale ? new Vector3(from.x * (amount.x == 0 ? 1 : amount.x), from.y * (amount.y == 0 ? 1 : amount.y), from.z * (amount.z == 0 ? 1 : amount.z))
				: kind == Kind.Rotate ? from + amount * 360f : from + amount;
		} else {
			if (Arg("x", out v)) end.x = Convert.ToSingle(v);
			if (Arg("y", out v)) end.y = Convert.ToSingle(v);
			if (Arg("z", out v)) end.z = Convert.ToSingle(v);
			if (kind == Kind.Rotate) end = new Vector3(Near(from.x, end.x), Near(from.y, end.y), Near(from.z, end.z));
		}
		to = end;
	}

	bool Arg(string key, out object v) { return args.TryGetValue(key, out v) && v != null; }

	// The end angle nearest to the start angle, so a rotation takes the short way round.
	static float Near(float start, float end) {
		float d = (end - start) % 360f;
		if (d > 180f) d -= 360f;
		if (d < -180f) d += 360f;
		return start + d;
	}

	void Update() {
		if (done) return;
		if (gameObject == null) { Finish(); return; }
		float dt = Time.deltaTime;
		if (delay > 0f) {
			delay -= dt;
			if (delay > 0f) return;
			dt = -delay;
		}
		if (!begun) Begin();
		elapsed += dt;
		float p = duration <= 0f ? 1f : Math.Min(1f, elapsed / duration);
		float e = p >= 1f ? 1f : Ease(ease, p);
		Current = from + (to - from) * e;
		if (p < 1f) return;
		Finish();
		object method;
		if (!Arg("oncomplete", out method)) return;
		object target, param;
		GameObject go = Arg("oncompletetarget", out target) ? target as GameObject : gameObject;
		if (go == null) return;
		if (Arg("oncompleteparams", out param)) go.SendMessage(method.ToString(), param, SendMessageOptions.DontRequireReceiver);
		else go.SendMessage(method.ToString(), SendMessageOptions.DontRequireReceiver);
	}

	void Finish() {
		if (done) return;
		done = true;
		running.Remove(this);
		if (this != null) Destroy(this);
	}

	// Fraction of the way from start to end at time fraction t (0..1).
	static float Ease(EaseType type, float t) {
		const float s = 1.70158f, s2 = s * 1.525f;
		switch (type) {
			case EaseType.easeInQuad: return t * t;
			case EaseType.easeOutQuad: return 1f - (1f - t) * (1f - t);
			case EaseType.easeInOutQuad: return t < 0.5f ? 2f * t * t : 1f - 2f * (1f - t) * (1f - t);
			case EaseType.easeInCubic: return t * t * t;
			case EaseType.easeOutCubic: return 1f - (1f - t) * (1f - t) * (1f - t);
			case EaseType.easeInOutCubic: return t < 0.5f ? 4f * t * t * t : 1f - 4f * (1f - t) * (1f - t) * (1f - t);
			case EaseType.easeInSine: return 1f - MathF.Cos(t * MathF.PI / 2f);
			case EaseType.easeOutSine: return MathF.Sin(t * MathF.PI / 2f);
			case EaseType.easeInOutSine: return (1f - MathF.Cos(t * MathF.PI)) / 2f;
			case EaseType.easeInExpo: return t <= 0f ? 0f : MathF.Pow(2f, 10f * (t - 1f));
			case EaseType.easeOutExpo: return 1f - MathF.Pow(2f, -10f * t);
			case EaseType.easeInOutExpo: return t < 0.5f ? MathF.Pow(2f, 20f * t - 10f) / 2f : 1f - MathF.Pow(2f, -20f * t + 10f) / 2f;
			case EaseType.spring: return (MathF.Sin(t * MathF.PI * (0.2f + 2.5f * t * t * t)) * MathF.Pow(1f - t, 2.2f) + t) * (1f + 1.2f * (1f - t));
			case EaseType.easeInBack: return t * t * ((s + 1f) * t - s);
			case EaseType.easeOutBack: { float u = t - 1f; return u * u * ((s + 1f) * u + s) + 1f; }
			case EaseType.easeInOutBack: {
				float u = t * 2f;
				if (u < 1f) return 0.5f * u * u * ((s2 + 1f) * u - s2);
				u -= 2f;
				return 0.5f * (u * u * ((s2 + 1f) * u + s2) + 2f);
			}
			default: return t;
		}
	}
}
