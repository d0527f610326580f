// Sustituto del motor de juego 2D: vectores, colores, rectángulos, límites y funciones matemáticas.
using System;

namespace UnityEngine {

	public struct Vector2 {
		public float x, y;
		public Vector2 (float x, float y) { this.x = x; this.y = y; }
		public static Vector2 zero => new Vector2 (0, 0);
		public static implicit operator Vector3 (Vector2 v) => new Vector3 (v.x, v.y, 0);
		public static implicit operator Vector2 (Vector3 v) => new Vector2 (v.x, v.y);
	}

	public struct Vector3 {
		public float x, y, z;
		public Vector3 (float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public Vector3 (float x, float y) : this (x, y, 0) { }
		public static Vector3 zero => new Vector3 (0, 0, 0);
		public static Vector3 one => new Vector3 (1, 1, 1);
		public static Vector3 operator + (Vector3 a, Vector3 b) => new Vector3 (a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator - (Vector3 a, Vector3 b) => new Vector3 (a.x - b.x, a.y - b.y, a.z - b.z);
		public static Vector3 operator * (Vector3 a, float f) => new Vector3 (a.x * f, a.y * f, a.z * f);
		/// <summary>
		/// Compares each component exactly, unlike Unity, whose == also counts vectors within a
		/// tiny distance of each other as equal.
		/// </summary>
		public static bool operator == (Vector3 a, Vector3 b) => a.x == b.x && a.y == b.y && a.z == b.z;
		public static bool operator != (Vector3 a, Vector3 b) => !(a == b);
		public override bool Equals (object o) => o is Vector3 v && v == this;
		public override int GetHashCode () => HashCode.Combine (x, y, z);
		// Producto y cociente componente a componente (escalas); dividir por 0 da 0.
		internal static Vector3 Escalar (Vector3 a, Vector3 b) => new Vector3 (a.x * b.x, a.y * b.y, a.z * b.z);
		internal static Vector3 Dividir (Vector3 a, Vector3 b) => new Vector3 (b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z);
	}

	public struct Quaternion {
		/// <summary>
		/// This struct carries no components, unlike Unity, whose identity is the rotation (0, 0,
		/// 0, 1).
		/// </summary>
		public static Quaternion identity => new Quaternion ();
	}

	public struct Color {
		public float r, g, b, a;
		public Color (float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public Color (float r, float g, float b) : this (r, g, b, 1) { }
		public static Color white => new Color (1, 1, 1, 1);
	}

	public struct Rect {
		public float x, y, width, height;
		public Rect (float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
	}

	public struct Bounds {
		public Vector3 center, size;
		public Bounds (Vector3 center, Vector3 size) { this.center = center; this.size = size; }
		public Vector3 min => center - size * 0.5f;
		public Vector3 max => center + size * 0.5f;
		internal bool Contiene (Vector2 p) => p.x >= min.x && p.x <= max.x && p.y >= min.y && p.y <= max.y;
	}

	public static class Mathf {
		public static int Clamp (int v, int min, int max) => v < min ? min : (v > max ? max : v);
		public static float Clamp (float v, float min, float max) => v < min ? min : (v > max ? max : v);
		public static float Lerp (float a, float b, float t) => a + (b - a) * Clamp (t, 0f, 1f);
		public static float Round (float f) => (float)Math.Round (f, MidpointRounding.ToEven);
		public static int CeilToInt (float f) => (int)Math.Ceiling (f);
	}

	public static class Random {
		static readonly System.Random generador = new System.Random ();
		// El máximo entero queda fuera, como en el motor.
		public static int Range (int min, int max) => max <= min ? min : generador.Next (min, max);
	}
}
