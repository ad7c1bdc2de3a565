// Small working replacement for the maker's framework: its random numbers and extension methods.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace TorvoLor.Core
{
	public static class Random
	{
		static readonly System.Random _random = new System.Random();

		public static float value { get { return (float)_random.NextDouble(); } }
	}

	public static class Extensions
	{
		// A random element, or the default for an empty list.
		public static T PickRandom<T>(this IList<T> list)
		{
			return list.Count == 0 ? default : list[(int)(Random.value * list.Count) % list.Count];
		}

		public static Color WithAlpha(this Color color, float alpha) { return new Color(color.r, color.g, color.b, alpha); }
		public static Color WithMultipliedAlpha(this Color color, float factor) { return color.WithAlpha(color.a * factor); }
		public static Vector3 WithZ(this Vector3 vector, float z) { return new Vector3(vector.x, vector.y, z); }

		// The bounds of all the colliders on the object and its children.
		public static Bounds GetColliderBounds2D(this Transform transform)
		{
			var colliders = transform.GetComponentsInChildren<Collider2D>();
			var bounds = colliders[0].bounds;
			foreach (var collider in colliders)
				bounds.Encapsulate(collider.bounds);
			return bounds;
		}

		public static Vector3 RandomPoint(this Bounds bounds)
		{
			return new Vector3(Mathf.Lerp(bounds.min.x, bounds.max.x, Random.value), Mathf.Lerp(bounds.min.y, bounds.max.y, Random.value), bounds.min.z);
		}

		// The position as a fraction of the bounds' size from their lower left corner.
		public static Vector2 GetRelativePositionFromCoords(this Bounds bounds, Vector3 position, bool clamp)
		{
			var relative = new Vector2((position.x - bounds.min.x) / bounds.size.x, (position.y - bounds.min.y) / bounds.size.y);
			return clamp ? new Vector2(Mathf.Clamp01(relative.x), Mathf.Clamp01(relative.y)) : relative;
		}

		public static bool OverLapPoint(this Collider2D[] colliders, Vector2 point)
		{
			return colliders.Any(c => c.OverlapPoint(point));
		}

		public static T ParseEnum<T>(this string text, T fallback) where T : struct
		{
			return Enum.TryParse(text, out T value) ? value : fallback;
		}
	}
}
