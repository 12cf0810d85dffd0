/*
 * Straight-line distance between two points, worked out by Vector3.Distance.
 */
using UnityEngine;

public class MathS
{
	public static float Distance(Vector3 a_from, Vector3 a_to)
	{
		return Vector3.Distance(a_from, a_to);
	}
}
