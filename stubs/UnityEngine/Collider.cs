// Stand-in for UnityEngine.Collider and BoxCollider: a box in its object's local space that rays and moving bodies can hit.
namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled = true;

		// Distance along the ray to the nearest entry into this collider, or -1.
		internal virtual float Intersect(Ray ray) { return -1f; }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;

		// The world-space box around this collider's eight corners.
		internal void Bounds(out Vector3 min, out Vector3 max)
		{
			min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
			max = -min;
			for (int i = 0; i < 8; i++)
			{
				Vector3 p = transform.TransformPoint(center + Vector3.Scale(size * 0.5f, new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1)));
				min = Vector3.Min(min, p);
				max = Vector3.Max(max, p);
			}
		}

		internal override float Intersect(Ray ray)
		{
			// Bring the ray into local space through each transform from the root down; the
			// parameter along the ray stays the world distance because the map is affine.
			var chain = new System.Collections.Generic.List<Transform>();
			for (Transform t = transform; t != null; t = t.parent) chain.Insert(0, t);
			Vector3 o = ray.origin, d = ray.direction;
			foreach (Transform t in chain)
			{
				Quaternion inv = Quaternion.Inverse(t.localRotation);
				Vector3 s = t.localScale;
				if (s.x == 0f || s.y == 0f || s.z == 0f) return -1f;
				o = inv * (o - t.localPosition);
				o = new Vector3(o.x / s.x, o.y / s.y, o.z / s.z);
				d = inv * d;
				d = new Vector3(d.x / s.x, d.y / s.y, d.z / s.z);
			}
			float tMin = float.NegativeInfinity, tMax = float.PositiveInfinity;
			for (int i = 0; i < 3; i++)
			{
				float oi = i == 0 ? o.x : i == 1 ? o.y : o.z;
				float di = i == 0 ? d.x : i == 1 ? d.y : d.z;
				float ci = i == 0 ? center.x : i == 1 ? center.y : center.z;
				float hi = (i == 0 ? size.x : i == 1 ? size.y : size.z) * 0.5f;
				if (System.Math.Abs(di) < 1e-12f)
				{
					if (oi < ci - hi || oi > ci + hi) return -1f;
					continue;
				}
				float t1 = (ci - hi - oi) / di, t2 = (ci + hi - oi) / di;
				tMin = System.Math.Max(tMin, System.Math.Min(t1, t2));
				tMax = System.Math.Min(tMax, System.Math.Max(t1, t2));
			}
			// A ray that starts inside the box does not hit it, as in the engine.
			return tMin >= 0f && tMin <= tMax ? tMin : -1f;
		}
	}
}
