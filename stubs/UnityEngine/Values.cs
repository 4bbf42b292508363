// A plain stand-in for the Unity engine: the value types and maths that the game calls.
using System;

namespace UnityEngine
{
	public struct Vector2
	{
		public float x, y;

		public Vector2(float x, float y)
		{
			this.x = x;
			this.y = y;
		}

		public static Vector2 zero => new Vector2(0, 0);

		public Vector2 normalized
		{
			get
			{
				float length = MathF.Sqrt(x * x + y * y);
				return length > 1e-5f ? new Vector2(x / length, y / length) : zero;
			}
		}

		public static Vector2 operator *(Vector2 v, float d) => new Vector2(v.x * d, v.y * d);
		public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
	}

	public struct Vector3
	{
		public float x, y, z;

		public Vector3(float x, float y, float z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}
	}

	public struct Quaternion
	{
		public static Quaternion identity => new Quaternion();
	}

	public struct Rect
	{
		public float x, y, width, height;

		public Rect(float x, float y, float width, float height)
		{
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
		}
	}

	public struct Ray
	{
		public Vector3 origin;
	}

	public static class Mathf
	{
		public static float Floor(float f) => MathF.Floor(f);
		public static int FloorToInt(float f) => (int)MathF.Floor(f);
		public static float Abs(float f) => MathF.Abs(f);
		public static float Log10(float f) => MathF.Log10(f);
		public static float Sin(float f) => MathF.Sin(f);
	}

	public static class Random
	{
		static System.Random random = new System.Random();

		public static void InitState(int seed)
		{
			// The same seed here gives System.Random's numbers, not the ones Unity's own generator
			// would give for it.
			random = new System.Random(seed);
		}

		/// <summary>An int from min up to max, max left out.</summary>
		public static int Range(int min, int max) => random.Next(min, max);
	}
}
