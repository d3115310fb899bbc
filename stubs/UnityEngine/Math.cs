// Stands in for the Unity engine (not rebuilt): vectors, rotations, matrices, colours and the
// math helpers that the game's scripts call. Rotations and matrices hand on to System.Numerics.
using System.Globalization;

namespace UnityEngine {
	public struct Vector2 {
		public float x, y;

		public Vector2(float x, float y) {
			this.x = x;
			this.y = y;
		}

		public Vector2 normalized {
			get {
				float m = Mathf.Sqrt(x * x + y * y);
				return m > 1e-5f ? new Vector2(x / m, y / m) : new Vector2(0, 0);
			}
		}

		public static Vector2 operator +(Vector2 a, Vector2 b) { return new Vector2(a.x + b.x, a.y + b.y); }
		public static Vector2 operator *(float d, Vector2 a) { return new Vector2(a.x * d, a.y * d); }
		public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0); }
	}

	public struct Vector3 {
		public float x, y, z;

		public Vector3(float x, float y, float z) {
			this.x = x;
			this.y = y;
			this.z = z;
		}

		internal Vector3(System.Numerics.Vector3 v) : this(v.X, v.Y, v.Z) {
		}

		internal System.Numerics.Vector3 ToNumerics() {
			return new System.Numerics.Vector3(x, y, z);
		}

		public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
		public static Vector3 one { get { return new Vector3(1, 1, 1); } }
		public static Vector3 right { get { return new Vector3(1, 0, 0); } }
		public static Vector3 left { get { return new Vector3(-1, 0, 0); } }
		public static Vector3 up { get { return new Vector3(0, 1, 0); } }
		public static Vector3 down { get { return new Vector3(0, -1, 0); } }
		public static Vector3 forward { get { return new Vector3(0, 0, 1); } }
		public static Vector3 back { get { return new Vector3(0, 0, -1); } }

		public Vector3 normalized {
			get {
				float m = Mathf.Sqrt(x * x + y * y + z * z);
				return m > 1e-5f ? this / m : zero;
			}
		}

		internal static Vector3 Scale(Vector3 a, Vector3 b) {
			return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
		}

		public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator -(Vector3 a) { return new Vector3(-a.x, -a.y, -a.z); }
		public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
		public static Vector3 operator *(float d, Vector3 a) { return new Vector3(a.x * d, a.y * d, a.z * d); }
		public static Vector3 operator /(Vector3 a, float d) { return new Vector3(a.x / d, a.y / d, a.z / d); }

		public override string ToString() {
			return string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1})", x, y, z);
		}
	}

	public struct Quaternion {
		internal System.Numerics.Quaternion q;

		internal Quaternion(System.Numerics.Quaternion q) {
			this.q = q;
		}

		public static Quaternion identity { get { return new Quaternion(System.Numerics.Quaternion.Identity); } }

		/// <summary>Turns z degrees about z, then x about x, then y about y, as the engine does.</summary>
		public static Quaternion Euler(Vector3 euler) {
			return new Quaternion(System.Numerics.Quaternion.CreateFromYawPitchRoll(euler.y * Mathf.Deg2Rad, euler.x * Mathf.Deg2Rad, euler.z * Mathf.Deg2Rad));
		}

		public static Quaternion FromToRotation(Vector3 fromDirection, Vector3 toDirection) {
			System.Numerics.Vector3 from = System.Numerics.Vector3.Normalize(fromDirection.ToNumerics());
			System.Numerics.Vector3 to = System.Numerics.Vector3.Normalize(toDirection.ToNumerics());
			float dot = System.Numerics.Vector3.Dot(from, to);
			System.Numerics.Vector3 axis = System.Numerics.Vector3.Cross(from, to);
			if (axis.Length() < 1e-6f) {
				if (dot > 0) return identity;
				// opposite directions: half a turn about any axis square to them
				axis = System.Numerics.Vector3.Cross(from, System.Numerics.Vector3.UnitX);
				if (axis.Length() < 1e-6f) axis = System.Numerics.Vector3.Cross(from, System.Numerics.Vector3.UnitY);
			}
			float angle = (float)System.Math.Acos(Mathf.Clamp(dot, -1, 1));
			return new Quaternion(System.Numerics.Quaternion.CreateFromAxisAngle(System.Numerics.Vector3.Normalize(axis), angle));
		}

		public static Vector3 operator *(Quaternion rotation, Vector3 point) {
			return new Vector3(System.Numerics.Vector3.Transform(point.ToNumerics(), rotation.q));
		}

		internal Vector3 ToEuler() {
			System.Numerics.Matrix4x4 m = System.Numerics.Matrix4x4.CreateFromQuaternion(q);
			// row-vector matrix: M32 is the column-vector element (1,2), and so on
			float sinX = Mathf.Clamp(-m.M32, -1, 1);
			float x = (float)System.Math.Asin(sinX);
			float y, z;
			if (System.Math.Abs(sinX) > 0.9999f) {
				y = (float)System.Math.Atan2(sinX * m.M21, m.M11);
				z = 0;
			}
			else {
				y = (float)System.Math.Atan2(m.M31, m.M33);
				z = (float)System.Math.Atan2(m.M12, m.M22);
			}
			return new Vector3(Degrees(x), Degrees(y), Degrees(z));
		}

		static float Degrees(float radians) {
			float d = radians * Mathf.Rad2Deg % 360;
			return d < 0 ? d + 360 : d;
		}
	}

	public struct Matrix4x4 {
		internal System.Numerics.Matrix4x4 m;

		public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s) {
			return new Matrix4x4 { m = System.Numerics.Matrix4x4.CreateScale(s.ToNumerics()) * System.Numerics.Matrix4x4.CreateFromQuaternion(q.q) * System.Numerics.Matrix4x4.CreateTranslation(pos.ToNumerics()) };
		}

		public Matrix4x4 inverse {
			get {
				System.Numerics.Matrix4x4 result;
				System.Numerics.Matrix4x4.Invert(m, out result);
				return new Matrix4x4 { m = result };
			}
		}

		public Vector3 MultiplyVector(Vector3 v) {
			return new Vector3(System.Numerics.Vector3.TransformNormal(v.ToNumerics(), m));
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

		public Color(float r, float g, float b) : this(r, g, b, 1) {
		}

		public static Color white { get { return new Color(1, 1, 1); } }
		public static Color black { get { return new Color(0, 0, 0); } }
		public static Color red { get { return new Color(1, 0, 0); } }
		public static Color blue { get { return new Color(0, 0, 1); } }
		public static Color cyan { get { return new Color(0, 1, 1); } }
		public static Color green { get { return new Color(0, 1, 0); } }

		public static Color operator *(Color c, float d) { return new Color(c.r * d, c.g * d, c.b * d, c.a * d); }
		public static Color operator *(float d, Color c) { return c * d; }
		public static Color operator +(Color a, Color b) { return new Color(a.r + b.r, a.g + b.g, a.b + b.b, a.a + b.a); }
	}

	public struct Rect {
		public float x, y, width, height;

		public Rect(float x, float y, float width, float height) {
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
		}
	}

	public static class Mathf {
		public const float PI = (float)System.Math.PI;
		public const float Deg2Rad = PI / 180;
		public const float Rad2Deg = 180 / PI;

		public static float Sqrt(float f) { return (float)System.Math.Sqrt(f); }
		public static float Sin(float f) { return (float)System.Math.Sin(f); }
		public static float Cos(float f) { return (float)System.Math.Cos(f); }
		public static float Floor(float f) { return (float)System.Math.Floor(f); }
		public static float Round(float f) { return (float)System.Math.Round(f); }
		public static int RoundToInt(float f) { return (int)System.Math.Round(f); }
		public static int Min(int a, int b) { return a < b ? a : b; }
		public static float Clamp(float value, float min, float max) { return value < min ? min : value > max ? max : value; }
		public static float Clamp01(float value) { return Clamp(value, 0, 1); }
	}

	public static class Random {
		/// <summary>
		/// Host.Begin reseeds this with a System.Random, so a seed repeats its sequence, but the
		/// numbers differ from Unity's generator.
		/// </summary>
		internal static System.Random source = new System.Random();

		/// <summary>min included, max excluded (unless they are equal).</summary>
		public static int Range(int min, int max) {
			return max <= min ? min : source.Next(min, max);
		}

		/// <summary>
		/// NextDouble never reaches 1, so max is never returned here, unlike Unity, whose float
		/// Range includes max.
		/// </summary>
		public static float Range(float min, float max) {
			return min + (float)source.NextDouble() * (max - min);
		}

		/// <summary>
		/// Never 1 here, unlike Unity's Random.value, which can return 1.
		/// </summary>
		public static float value { get { return (float)source.NextDouble(); } }

		public static Vector3 onUnitSphere {
			get {
				float z = Range(-1f, 1f);
				float angle = Range(0, 2 * Mathf.PI);
				float r = Mathf.Sqrt(1 - z * z);
				return new Vector3(r * Mathf.Cos(angle), r * Mathf.Sin(angle), z);
			}
		}
	}
}
