// Stand-in for Unity's engine (UnityEngine), not Unity: vectors, quaternions, colours, Mathf and Random.
using System;

namespace UnityEngine {
	public struct Vector2 {
		public float x, y;
		public Vector2(float x, float y) { this.x = x; this.y = y; }
		public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0f); }
	}

	public struct Vector3 {
		public float x, y, z;
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 zero { get { return new Vector3(0f, 0f, 0f); } }
		public static Vector3 one { get { return new Vector3(1f, 1f, 1f); } }
		public float magnitude { get { return (float)Math.Sqrt(x * x + y * y + z * z); } }
		public static Vector3 Scale(Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }
		public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
		public override string ToString() { return string.Format("({0:F1}, {1:F1}, {2:F1})", x, y, z); }
	}

	public struct Vector4 {
		public float x, y, z, w;
		public Vector4(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
	}

	public struct Quaternion {
		public float x, y, z, w;
		public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
		public static Quaternion identity { get { return new Quaternion(0f, 0f, 0f, 1f); } }

		internal Quaternion Normalized() {
			double n = Math.Sqrt(x * x + y * y + z * z + w * w);
			return n < 1e-9 ? identity : new Quaternion((float)(x / n), (float)(y / n), (float)(z / n), (float)(w / n));
		}
		public static Quaternion operator *(Quaternion a, Quaternion b) {
			return new Quaternion(a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y, a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
				a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x, a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
		}
		public static Vector3 operator *(Quaternion q, Vector3 v) {
			// Normalizes the quaternion before it rotates the vector, so a non-unit quaternion
			// still gives a pure rotation here; Unity applies the formula to the values as given,
			// which distorts the result for a non-unit quaternion.
			q = q.Normalized();
			// v + 2w(u x v) + 2u x (u x v), u = (x, y, z)
			float cx = q.y * v.z - q.z * v.y, cy = q.z * v.x - q.x * v.z, cz = q.x * v.y - q.y * v.x;
			return new Vector3(v.x + 2f * (q.w * cx + q.y * cz - q.z * cy), v.y + 2f * (q.w * cy + q.z * cx - q.x * cz),
				v.z + 2f * (q.w * cz + q.x * cy - q.y * cx));
		}
		public static Quaternion Inverse(Quaternion q) { q = q.Normalized(); return new Quaternion(-q.x, -q.y, -q.z, q.w); }
		public static Quaternion AngleAxis(float angle, Vector3 axis) {
			float m = axis.magnitude;
			if (m < 1e-9f) return identity;
			double h = angle * Mathf.Deg2Rad / 2, s = Math.Sin(h) / m;
			return new Quaternion((float)(axis.x * s), (float)(axis.y * s), (float)(axis.z * s), (float)Math.Cos(h));
		}
		// Unity's order: around z, then x, then y.
		public static Quaternion Euler(float x, float y, float z) {
			return AngleAxis(y, new Vector3(0, 1, 0)) * AngleAxis(x, new Vector3(1, 0, 0)) * AngleAxis(z, new Vector3(0, 0, 1));
		}
		public static Quaternion Euler(Vector3 e) { return Euler(e.x, e.y, e.z); }
		public Vector3 eulerAngles {
			get {
				Quaternion q = Normalized();
				double sx = Math.Clamp(2.0 * (q.w * q.x - q.y * q.z), -1.0, 1.0);
				double ex = Math.Asin(sx), ey, ez;
				if (Math.Abs(sx) > 0.99999) { ey = 2 * Math.Atan2(q.y, q.w); ez = 0; }
				else {
					ey = Math.Atan2(2.0 * (q.w * q.y + q.x * q.z), 1 - 2.0 * (q.x * q.x + q.y * q.y));
					ez = Math.Atan2(2.0 * (q.w * q.z + q.x * q.y), 1 - 2.0 * (q.x * q.x + q.z * q.z));
				}
				return new Vector3(Deg(ex), Deg(ey), Deg(ez));
			}
		}
		static float Deg(double r) { double d = r * Mathf.Rad2Deg % 360; return (float)(d < 0 ? d + 360 : d); }
	}

	public struct Color {
		public float r, g, b, a;
		public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
	}

	public static class Mathf {
		public const float Deg2Rad = (float)(Math.PI / 180);
		public const float Rad2Deg = (float)(180 / Math.PI);
		public static float Abs(float f) { return Math.Abs(f); }
		public static int Min(int a, int b) { return a < b ? a : b; }
		public static float Min(float a, float b) { return a < b ? a : b; }
		public static int Max(int a, int b) { return a > b ? a : b; }
		public static int Clamp(int v, int min, int max) { return v < min ? min : v > max ? max : v; }
	}

	public static class Random {
		static readonly System.Random rng = new System.Random();
		/// <summary>A whole number from min up to max, max excluded (min when max &lt;= min).</summary>
		public static int Range(int min, int max) { return max <= min ? min : rng.Next(min, max); }
		/// <summary>A number from min to max, both included.</summary>
		public static float Range(float min, float max) { return min + (max - min) * value; }
		public static float value { get { return (float)(rng.Next(0, 16777217) / 16777216.0); } }
	}
}
