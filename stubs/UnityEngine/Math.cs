/*
 * Stand-in for the engine: vectors, quaternions, colours, Mathf, Bounds and Ray with Unity's
 * conventions (left-handed, degrees, approximate ==).
 */
using System;
using System.Globalization;

namespace UnityEngine {
	public struct Vector2 {
		public float x, y;
		public Vector2(float x, float y) {
			this.x = x;
			this.y = y;
		}
		public static Vector2 zero {
			get {
				return new Vector2(0, 0);
			}
		}
		public static Vector2 one {
			get {
				return new Vector2(1, 1);
			}
		}
		public float magnitude {
			get {
				return (float)Math.Sqrt(x * x + y * y);
			}
		}
		public float sqrMagnitude {
			get {
				return x * x + y * y;
			}
		}
		public static float Distance(Vector2 a, Vector2 b) {
			return (a - b).magnitude;
		}
		public static Vector2 operator -(Vector2 a, Vector2 b) {
			return new Vector2(a.x - b.x, a.y - b.y);
		}
		public static bool operator ==(Vector2 a, Vector2 b) {
			return (a - b).sqrMagnitude < 9.99999944E-11f;
		}
		public static bool operator !=(Vector2 a, Vector2 b) {
			return !(a == b);
		}
		public static implicit operator Vector2(Vector3 v) {
			return new Vector2(v.x, v.y);
		}
		public static implicit operator Vector3(Vector2 v) {
			return new Vector3(v.x, v.y, 0);
		}
		public override bool Equals(object o) {
			return o is Vector2 && x.Equals(((Vector2)o).x) && y.Equals(((Vector2)o).y);
		}
		public override int GetHashCode() {
			return x.GetHashCode() ^ (y.GetHashCode() << 2);
		}
		public override string ToString() {
			return string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1})", x, y);
		}
	}

	public struct Vector3 {
		public float x, y, z;
		public Vector3(float x, float y, float z) {
			this.x = x;
			this.y = y;
			this.z = z;
		}
		/// <summary>
		/// Any index other than 0 or 1 reads and writes z here, whereas Unity's Vector3 indexer
		/// throws IndexOutOfRangeException for an index outside 0 to 2.
		/// </summary>
		public float this[int i] {
			get {
				return i == 0 ? x : i == 1 ? y : z;
			}
			set {
				if (i == 0) {
					x = value;
				} else if (i == 1) {
					y = value;
				} else {
					z = value;
				}
			}
		}
		public static Vector3 zero {
			get {
				return new Vector3(0, 0, 0);
			}
		}
		public static Vector3 one {
			get {
				return new Vector3(1, 1, 1);
			}
		}
		public static Vector3 forward {
			get {
				return new Vector3(0, 0, 1);
			}
		}
		public static Vector3 up {
			get {
				return new Vector3(0, 1, 0);
			}
		}
		public static Vector3 right {
			get {
				return new Vector3(1, 0, 0);
			}
		}
		public float magnitude {
			get {
				return (float)Math.Sqrt(x * x + y * y + z * z);
			}
		}
		public float sqrMagnitude {
			get {
				return x * x + y * y + z * z;
			}
		}
		public Vector3 normalized {
			get {
				float m = magnitude;
				return m > 1e-5f ? this / m : zero;
			}
		}
		public static float Distance(Vector3 a, Vector3 b) {
			return (a - b).magnitude;
		}
		public static float Dot(Vector3 a, Vector3 b) {
			return a.x * b.x + a.y * b.y + a.z * b.z;
		}
		public static Vector3 Cross(Vector3 a, Vector3 b) {
			return new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
		}
		public static Vector3 Scale(Vector3 a, Vector3 b) {
			return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
		}
		public static Vector3 Min(Vector3 a, Vector3 b) {
			return new Vector3(Math.Min(a.x, b.x), Math.Min(a.y, b.y), Math.Min(a.z, b.z));
		}
		public static Vector3 Max(Vector3 a, Vector3 b) {
			return new Vector3(Math.Max(a.x, b.x), Math.Max(a.y, b.y), Math.Max(a.z, b.z));
		}
		public static Vector3 operator +(Vector3 a, Vector3 b) {
			return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		}
		public static Vector3 operator -(Vector3 a, Vector3 b) {
			return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
		}
		public static Vector3 operator *(Vector3 a, float d) {
			return new Vector3(a.x * d, a.y * d, a.z * d);
		}
		public static Vector3 operator /(Vector3 a, float d) {
			return new Vector3(a.x / d, a.y / d, a.z / d);
		}
		public static bool operator ==(Vector3 a, Vector3 b) {
			return (a - b).sqrMagnitude < 9.99999944E-11f;
		}
		public static bool operator !=(Vector3 a, Vector3 b) {
			return !(a == b);
		}
		public override bool Equals(object o) {
			return o is Vector3 && x.Equals(((Vector3)o).x) && y.Equals(((Vector3)o).y) && z.Equals(((Vector3)o).z);
		}
		public override int GetHashCode() {
			return x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2);
		}
		public override string ToString() {
			return string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1})", x, y, z);
		}
	}

	public struct Vector4 {
		public float x, y, z, w;
		public Vector4(float x, float y, float z, float w) {
			this.x = x;
			this.y = y;
			this.z = z;
			this.w = w;
		}
		public static Vector4 zero {
			get {
				return new Vector4(0, 0, 0, 0);
			}
		}
		public float sqrMagnitude {
			get {
				return x * x + y * y + z * z + w * w;
			}
		}
		public static Vector4 operator -(Vector4 a, Vector4 b) {
			return new Vector4(a.x - b.x, a.y - b.y, a.z - b.z, a.w - b.w);
		}
		public static bool operator ==(Vector4 a, Vector4 b) {
			return (a - b).sqrMagnitude < 9.99999944E-11f;
		}
		public static bool operator !=(Vector4 a, Vector4 b) {
			return !(a == b);
		}
		/// <summary>
		/// Equals here goes through the approximate == above, unlike Unity's Vector4.Equals, which
		/// compares each component exactly.
		/// </summary>
		public override bool Equals(object o) {
			return o is Vector4 && this == (Vector4)o;
		}
		public override int GetHashCode() {
			return x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2) ^ (w.GetHashCode() >> 1);
		}
		public override string ToString() {
			return string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1}, {3:F1})", x, y, z, w);
		}
	}

	public struct Quaternion {
		public float x, y, z, w;
		public Quaternion(float x, float y, float z, float w) {
			this.x = x;
			this.y = y;
			this.z = z;
			this.w = w;
		}
		public static Quaternion identity {
			get {
				return new Quaternion(0, 0, 0, 1);
			}
		}

		public static Quaternion AngleAxis(float angle, Vector3 axis) {
			axis = axis.normalized;
			double h = angle * Mathf.Deg2Rad / 2, s = Math.Sin(h);
			return new Quaternion((float)(axis.x * s), (float)(axis.y * s), (float)(axis.z * s), (float)Math.Cos(h));
		}
		// Unity's order: around z, then x, then y.
		public static Quaternion Euler(float x, float y, float z) {
			return AngleAxis(y, Vector3.up) * AngleAxis(x, Vector3.right) * AngleAxis(z, Vector3.forward);
		}

		public static Quaternion Inverse(Quaternion q) {
			float n = q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w;
			return new Quaternion(-q.x / n, -q.y / n, -q.z / n, q.w / n);
		}
		public static float Dot(Quaternion a, Quaternion b) {
			return a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;
		}

		public static Quaternion Slerp(Quaternion a, Quaternion b, float t) {
			if (t <= 0) {
				return a;
			}
			if (t >= 1) {
				return b;
			}
			double d = Dot(a, b);
			float sign = 1;
			if (d < 0) {
				d = -d;
				sign = -1;
			}
			double wa, wb;
			if (d > 0.9995) {
				wa = 1 - t;
				wb = t;
			} else {
				double th = Math.Acos(d), s = Math.Sin(th);
				wa = Math.Sin((1 - t) * th) / s;
				wb = Math.Sin(t * th) / s;
			}
			wb *= sign;
			var q = new Quaternion((float)(wa * a.x + wb * b.x), (float)(wa * a.y + wb * b.y), (float)(wa * a.z + wb * b.z), (float)(wa * a.w + wb * b.w));
			float n = (float)Math.Sqrt(Dot(q, q));
			return new Quaternion(q.x / n, q.y / n, q.z / n, q.w / n);
		}

		public static Quaternion operator *(Quaternion a, Quaternion b) {
			return new Quaternion(
				a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
				a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
				a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
				a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
		}
		public static Vector3 operator *(Quaternion q, Vector3 v) {
			var u = new Vector3(q.x, q.y, q.z);
			var t = Vector3.Cross(u, v) * 2;
			return v + t * q.w + Vector3.Cross(u, t);
		}
		public static bool operator ==(Quaternion a, Quaternion b) {
			return Dot(a, b) > 0.999999f;
		}
		public static bool operator !=(Quaternion a, Quaternion b) {
			return !(a == b);
		}
		/// <summary>
		/// Equals here goes through the approximate dot-product ==, unlike Unity's
		/// Quaternion.Equals, which compares x, y, z and w exactly.
		/// </summary>
		public override bool Equals(object o) {
			return o is Quaternion && this == (Quaternion)o;
		}
		public override int GetHashCode() {
			return x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2) ^ (w.GetHashCode() >> 1);
		}
		public override string ToString() {
			return string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1}, {3:F1})", x, y, z, w);
		}
	}

	public struct Color {
		public float r, g, b, a;
		public Color(float r, float g, float b, float a) {
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}
		public static Color white {
			get {
				return new Color(1, 1, 1, 1);
			}
		}
		public static Color black {
			get {
				return new Color(0, 0, 0, 1);
			}
		}
		public static bool operator ==(Color x, Color y) {
			return new Vector4(x.r, x.g, x.b, x.a) == new Vector4(y.r, y.g, y.b, y.a);
		}
		public static bool operator !=(Color x, Color y) {
			return !(x == y);
		}
		public static implicit operator Vector4(Color c) {
			return new Vector4(c.r, c.g, c.b, c.a);
		}
		/// <summary>
		/// Equals here goes through the approximate Vector4 ==, unlike Unity's Color.Equals, which
		/// compares r, g, b and a exactly.
		/// </summary>
		public override bool Equals(object o) {
			return o is Color && this == (Color)o;
		}
		public override int GetHashCode() {
			return ((Vector4)this).GetHashCode();
		}
		public override string ToString() {
			return string.Format(CultureInfo.InvariantCulture, "RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a);
		}
	}

	public struct Color32 {
		public byte r, g, b, a;
		public Color32(byte r, byte g, byte b, byte a) {
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}
		public override string ToString() {
			return string.Format("RGBA({0}, {1}, {2}, {3})", r, g, b, a);
		}
	}

	public static class Mathf {
		public const float PI = (float)Math.PI;
		public const float Deg2Rad = PI / 180f;
		public static float Abs(float f) {
			return Math.Abs(f);
		}
		public static float Sign(float f) {
			return f >= 0 ? 1f : -1f;
		}
		public static float Pow(float f, float p) {
			return (float)Math.Pow(f, p);
		}
		// Rounds half to even, as Unity does.
		public static float Round(float f) {
			return (float)Math.Round(f);
		}
		public static float Floor(float f) {
			return (float)Math.Floor(f);
		}
		public static float Ceil(float f) {
			return (float)Math.Ceiling(f);
		}
		/// <summary>
		/// Only this int overload of Min and the float overload of Max exist in this stub; Unity's
		/// Mathf also has Min for floats, Max for ints, and both for several values at once.
		/// </summary>
		public static int Min(int a, int b) {
			return a < b ? a : b;
		}
		public static float Max(float a, float b) {
			return a > b ? a : b;
		}
		public static float Clamp(float v, float min, float max) {
			return v < min ? min : v > max ? max : v;
		}
	}

	public struct Bounds {
		public Vector3 center, extents;
		public Bounds(Vector3 center, Vector3 size) {
			this.center = center;
			extents = size * 0.5f;
		}
		public Vector3 size {
			get {
				return extents * 2;
			}
		}
		public Vector3 min {
			get {
				return center - extents;
			}
		}
		public Vector3 max {
			get {
				return center + extents;
			}
		}
		public void SetMinMax(Vector3 min, Vector3 max) {
			extents = (max - min) * 0.5f;
			center = min + extents;
		}
		public void Encapsulate(Vector3 p) {
			SetMinMax(Vector3.Min(min, p), Vector3.Max(max, p));
		}
		public override string ToString() {
			return "Center: " + center + ", Extents: " + extents;
		}
	}

	public struct Ray {
		Vector3 dir;
		public Vector3 origin;
		public Ray(Vector3 origin, Vector3 direction) {
			this.origin = origin;
			dir = direction.normalized;
		}
		public Vector3 direction {
			get {
				return dir;
			}
		}
		public Vector3 GetPoint(float distance) {
			return origin + dir * distance;
		}
		public override string ToString() {
			return "Origin: " + origin + ", Dir: " + dir;
		}
	}

	/// <summary>
	/// This stub has only point, distance and collider, as plain fields; Unity's RaycastHit exposes
	/// these as properties and also has normal, transform, rigidbody and more.
	/// </summary>
	public struct RaycastHit {
		public Vector3 point;
		public float distance;
		public Collider collider;
	}
}
