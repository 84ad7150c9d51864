// Stand-in of the Unity engine: vectors, quaternion, matrix, Mathf, Color, Rect, Ray and Random.
using System;
#pragma warning disable CS0660, CS0661

namespace UnityEngine {
	public struct Vector2 {
		public float x, y;
		public Vector2(float _x, float _y) { x = _x; y = _y; }
		public static Vector2 zero { get { return new Vector2(0f, 0f); } }
		public float magnitude { get { return Mathf.Sqrt(x * x + y * y); } }
		public Vector2 normalized { get { float m = magnitude; return m > 1e-5f ? this / m : zero; } }
		public void Normalize() { this = normalized; }
		public void Set(float _x, float _y) { x = _x; y = _y; }
		public static float Dot(Vector2 _a, Vector2 _b) { return _a.x * _b.x + _a.y * _b.y; }
		public static float Angle(Vector2 _from, Vector2 _to) { return (float)Math.Acos(Mathf.Clamp(Dot(_from.normalized, _to.normalized), -1f, 1f)) * 57.29578f; }
		public static Vector2 operator +(Vector2 _a, Vector2 _b) { return new Vector2(_a.x + _b.x, _a.y + _b.y); }
		public static Vector2 operator -(Vector2 _a, Vector2 _b) { return new Vector2(_a.x - _b.x, _a.y - _b.y); }
		public static Vector2 operator -(Vector2 _a) { return new Vector2(-_a.x, -_a.y); }
		public static Vector2 operator *(Vector2 _a, float _d) { return new Vector2(_a.x * _d, _a.y * _d); }
		public static Vector2 operator *(float _d, Vector2 _a) { return _a * _d; }
		public static Vector2 operator /(Vector2 _a, float _d) { return new Vector2(_a.x / _d, _a.y / _d); }
		public static implicit operator Vector2(Vector3 _v) { return new Vector2(_v.x, _v.y); }
		public static implicit operator Vector3(Vector2 _v) { return new Vector3(_v.x, _v.y, 0f); }
	}

	public struct Vector3 {
		public float x, y, z;
		public Vector3(float _x, float _y, float _z) { x = _x; y = _y; z = _z; }
		public static Vector3 zero { get { return new Vector3(0f, 0f, 0f); } }
		public float magnitude { get { return Mathf.Sqrt(x * x + y * y + z * z); } }
		public Vector3 normalized { get { float m = magnitude; return m > 1e-5f ? this * (1f / m) : zero; } }
		public static float Dot(Vector3 _a, Vector3 _b) { return _a.x * _b.x + _a.y * _b.y + _a.z * _b.z; }
		public static float Distance(Vector3 _a, Vector3 _b) { return (_a - _b).magnitude; }
		internal static Vector3 Scale(Vector3 _a, Vector3 _b) { return new Vector3(_a.x * _b.x, _a.y * _b.y, _a.z * _b.z); }
		public static Vector3 operator +(Vector3 _a, Vector3 _b) { return new Vector3(_a.x + _b.x, _a.y + _b.y, _a.z + _b.z); }
		public static Vector3 operator -(Vector3 _a, Vector3 _b) { return new Vector3(_a.x - _b.x, _a.y - _b.y, _a.z - _b.z); }
		public static Vector3 operator *(Vector3 _a, float _d) { return new Vector3(_a.x * _d, _a.y * _d, _a.z * _d); }
		public static Vector3 operator *(float _d, Vector3 _a) { return _a * _d; }
		public static bool operator ==(Vector3 _a, Vector3 _b) { Vector3 d = _a - _b; return Dot(d, d) < 9.99999944E-11f; }
		public static bool operator !=(Vector3 _a, Vector3 _b) { return !(_a == _b); }
	}

	public struct Quaternion {
		internal float x, y, z, w;
		internal Quaternion(float _x, float _y, float _z, float _w) { x = _x; y = _y; z = _z; w = _w; }
		public static Quaternion identity { get { return new Quaternion(0f, 0f, 0f, 1f); } }
		internal Quaternion Inverse() { return new Quaternion(-x, -y, -z, w); }
		internal static Quaternion Mul(Quaternion _a, Quaternion _b) {
			return new Quaternion(_a.w * _b.x + _a.x * _b.w + _a.y * _b.z - _a.z * _b.y, _a.w * _b.y + _a.y * _b.w + _a.z * _b.x - _a.x * _b.z,
				_a.w * _b.z + _a.z * _b.w + _a.x * _b.y - _a.y * _b.x, _a.w * _b.w - _a.x * _b.x - _a.y * _b.y - _a.z * _b.z);
		}
		internal Vector3 Rotate(Vector3 _v) {
			Quaternion r = Mul(Mul(this, new Quaternion(_v.x, _v.y, _v.z, 0f)), Inverse());
			return new Vector3(r.x, r.y, r.z);
		}
		internal static Quaternion Euler(Vector3 _e) {
			Func<float, float, float, float, Quaternion> axis = (a, i, j, k) => {
				float s = (float)Math.Sin(a * Mathf.Deg2Rad * 0.5f);
				return new Quaternion(i * s, j * s, k * s, (float)Math.Cos(a * Mathf.Deg2Rad * 0.5f));
			};
			return Mul(Mul(axis(_e.y, 0f, 1f, 0f), axis(_e.x, 1f, 0f, 0f)), axis(_e.z, 0f, 0f, 1f));
		}
		internal Vector3 ToEuler() {
			float m02 = 2f * (x * z + w * y), m22 = 1f - 2f * (x * x + y * y), m12 = 2f * (y * z - w * x);
			float m10 = 2f * (x * y + w * z), m11 = 1f - 2f * (x * x + z * z), m00 = 1f - 2f * (y * y + z * z), m20 = 2f * (x * z - w * y);
			double ex = Math.Asin(Math.Clamp(-m12, -1f, 1f)), ey, ez = 0.0;
			if (Math.Abs(m12) < 0.99999f) { ey = Math.Atan2(m02, m22); ez = Math.Atan2(m10, m11); } else ey = Math.Atan2(-m20, m00);
			Func<double, float> deg = r => { float d = (float)(r * 180.0 / Math.PI) % 360f; return d < 0f ? d + 360f : d; };
			return new Vector3(deg(ex), deg(ey), deg(ez));
		}
	}

	public struct Matrix4x4 {
		internal Vector3 t, s;
		public static Matrix4x4 identity { get { return TRS(Vector3.zero, Quaternion.identity, new Vector3(1f, 1f, 1f)); } }
		/// <summary>
		/// Only position and scale are stored and the rotation argument is ignored, unlike Unity,
		/// whose TRS builds a full 4x4 matrix including the rotation.
		/// </summary>
		public static Matrix4x4 TRS(Vector3 _pos, Quaternion _q, Vector3 _s) { return new Matrix4x4 { t = _pos, s = _s }; }
	}

	public struct Mathf {
		public const float PI = 3.14159274f;
		public const float Deg2Rad = PI / 180f;
		public static float Abs(float _f) { return Math.Abs(_f); }
		public static float Min(float _a, float _b) { return _a < _b ? _a : _b; }
		public static float Max(float _a, float _b) { return _a > _b ? _a : _b; }
		public static float Sin(float _f) { return (float)Math.Sin(_f); }
		public static float Cos(float _f) { return (float)Math.Cos(_f); }
		public static float Sqrt(float _f) { return (float)Math.Sqrt(_f); }
		public static float Atan2(float _y, float _x) { return (float)Math.Atan2(_y, _x); }
		public static float Clamp(float _value, float _min, float _max) { return _value < _min ? _min : _value > _max ? _max : _value; }
		public static float Clamp01(float _value) { return Clamp(_value, 0f, 1f); }
		public static int FloorToInt(float _f) { return (int)Math.Floor(_f); }
	}

	public struct Color {
		public float r, g, b, a;
		public Color(float _r, float _g, float _b, float _a) { r = _r; g = _g; b = _b; a = _a; }
	}

	public struct Rect {
		public float x { get; set; }
		public float y { get; set; }
		public float width { get; set; }
		public float height { get; set; }
		public Rect(float _left, float _top, float _width, float _height) { x = _left; y = _top; width = _width; height = _height; }
		public float xMin { get { return x; } set { float m = xMax; x = value; width = m - value; } }
		public float xMax { get { return x + width; } set { width = value - x; } }
		public float yMin { get { return y; } set { float m = yMax; y = value; height = m - value; } }
		public float yMax { get { return y + height; } set { height = value - y; } }
		public Vector2 center { get { return new Vector2(x + width * 0.5f, y + height * 0.5f); } }
		public bool Contains(Vector2 _point) { return _point.x >= xMin && _point.x < xMax && _point.y >= yMin && _point.y < yMax; }
	}

	public struct Ray {
		public Vector3 origin { get; private set; }
		public Vector3 direction { get; private set; }
		public Ray(Vector3 _origin, Vector3 _direction) { origin = _origin; direction = _direction.normalized; }
	}

	public sealed class Random {
		internal static System.Random rng = new System.Random();
		public static float Range(float _min, float _max) { return _min + (float)(rng.Next() / (double)(int.MaxValue - 1)) * (_max - _min); }
		public static int Range(int _min, int _max) { return _max <= _min ? _min : rng.Next(_min, _max); }
	}
}
