using System.Collections.Generic;
using UnityEngine;

public static class Utility
{
	/// <summary>
	/// Fisher-Yates shuffle in place.
	/// </summary>
	public static void Shuffle<T>(List<T> list)
	{
		for (int i = list.Count - 1; i > 0; i--)
		{
			int j = Random.Range(0, i + 1);
			T temp = list[i];
			list[i] = list[j];
			list[j] = temp;
		}
	}

	/// <summary>
	/// The unit vector at the angle, counter-clockwise from +x: 0 gives (1, 0), 90 gives (0, 1).
	/// </summary>
	public static Vector2 DegreeToVector2(float degrees)
	{
		float radians = degrees * Mathf.Deg2Rad;
		return new Vector2(Mathf.Cos(radians), Mathf.Sin(radians));
	}
}
