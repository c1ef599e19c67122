using UnityEngine;

namespace TaldeNor.CustomExtensions
{
	public static class VectorExtension
	{
		/// <summary>
		/// The vector turned counter-clockwise by the given angle in degrees; the length is kept.
		/// </summary>
		public static Vector2 Rotate(this Vector2 vector, float degrees)
		{
			float radians = degrees * Mathf.Deg2Rad;
			float sin = Mathf.Sin(radians);
			float cos = Mathf.Cos(radians);

			return new Vector2(vector.x * cos - vector.y * sin, vector.x * sin + vector.y * cos);
		}
	}
}
