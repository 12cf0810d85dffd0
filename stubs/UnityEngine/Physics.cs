// Stand-in for UnityEngine.Physics: rays against the boxes of active, enabled colliders on the masked layers, nearest hit.
namespace UnityEngine
{
	public struct RaycastHit
	{
		public Vector3 point;
		public float distance;
		public Collider collider;

		public Transform transform { get { return collider != null ? collider.transform : null; } }
	}

	public static class Physics
	{
		public const int AllLayers = -1;

		/// <summary>
		/// The default mask here takes every layer, while Unity's default leaves out the Ignore
		/// Raycast layer.
		/// </summary>
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance = Mathf.Infinity, int layerMask = AllLayers)
		{
			hitInfo = new RaycastHit();
			bool found = false;
			foreach (Object o in Object.FindObjectsOfType(typeof(Collider)))
			{
				Collider c = (Collider)o;
				if (!c || !c.enabled || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
				float d = c.Intersect(ray);
				if (d < 0f || d > distance || (found && d >= hitInfo.distance)) continue;
				found = true;
				hitInfo.distance = d;
				hitInfo.point = ray.GetPoint(d);
				hitInfo.collider = c;
			}
			return found;
		}
	}
}
