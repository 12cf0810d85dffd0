using UnityEngine;

public class MathS
{
	public static float Distance(Vector3 a_from, Vector3 a_to)
	{
		float dx = a_to.x - a_from.x;
		float dy = a_to.y - a_from.y;
		float dz = a_to.z - a_from.z;
		return (float)System.Math.Sqrt(dx * dx + dy * dy + dz * dz);
	}
}
