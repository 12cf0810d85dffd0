// Stand-in for UnityEngine.Rigidbody: a body that moves and turns by its velocities each frame, slowed by drag; no gravity; a moving body stops and bounces against other boxes.
namespace UnityEngine
{
	public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }

	public class Rigidbody : Component
	{
		public bool isKinematic;
		public bool detectCollisions = true;
		public Vector3 velocity;
		public Vector3 angularVelocity;
		public float drag;
		public float angularDrag = 0.05f;
		public float mass = 1f;

		// Velocity change that a push of value gives in one frame.
		Vector3 Change(Vector3 value, ForceMode mode)
		{
			switch (mode)
			{
				case ForceMode.Force: return value * (Time.deltaTime / mass);
				case ForceMode.Acceleration: return value * Time.deltaTime;
				case ForceMode.Impulse: return value / mass;
				default: return value;
			}
		}

		public void AddForce(Vector3 force) { AddForce(force, ForceMode.Force); }
		public void AddForce(Vector3 force, ForceMode mode)
		{
			if (!isKinematic) velocity += Change(force, mode);
		}

		public void AddTorque(Vector3 torque) { AddTorque(torque, ForceMode.Force); }
		public void AddTorque(Vector3 torque, ForceMode mode)
		{
			if (!isKinematic) angularVelocity += Change(torque, mode);
		}

		public void AddRelativeTorque(Vector3 torque) { AddRelativeTorque(torque, ForceMode.Force); }
		public void AddRelativeTorque(Vector3 torque, ForceMode mode) { AddTorque(transform.rotation * torque, mode); }

		public void Sleep()
		{
			velocity = Vector3.zero;
			angularVelocity = Vector3.zero;
		}

		protected internal override void EngineUpdate()
		{
			if (isKinematic) return;
			float dt = Time.deltaTime;
			Transform t = transform;
			if (velocity != Vector3.zero) Move(velocity * dt);
			float w = angularVelocity.magnitude;
			if (w > 0f) t.rotation = Quaternion.AngleAxis(w * dt * Mathf.Rad2Deg, angularVelocity) * t.rotation;
			velocity *= Mathf.Max(0f, 1f - drag * dt);
			angularVelocity *= Mathf.Max(0f, 1f - angularDrag * dt);
		}

		static int boxesFrame = -1;
		static System.Collections.Generic.List<BoxCollider> boxes = new System.Collections.Generic.List<BoxCollider>();

		// Moves one axis at a time: a step into another box (a static one, or one whose body detects collisions) is
		// taken back, and the body bounces off at half its speed along that axis.
		void Move(Vector3 step)
		{
			foreach (Vector3 axis in new Vector3[] { Vector3.right, Vector3.up, Vector3.forward })
			{
				Vector3 d = axis * Vector3.Dot(step, axis);
				if (d == Vector3.zero) continue;
				transform.position += d;
				if (Blocked(d))
				{
					transform.position -= d;
					velocity -= axis * (1.5f * Vector3.Dot(velocity, axis));
				}
			}
		}

		// Whether this body's box overlaps another box that lies the way it moved.
		bool Blocked(Vector3 d)
		{
			BoxCollider own = collider as BoxCollider;
			if (own == null || !own.enabled || !detectCollisions) return false;
			if (boxesFrame != Time.frameCount)
			{
				boxesFrame = Time.frameCount;
				boxes.Clear();
				foreach (GameObject g in Engine.objects)
				{
					BoxCollider c = g.live ? g.collider as BoxCollider : null;
					if (c != null) boxes.Add(c);
				}
			}
			Vector3 min, max, cMin, cMax;
			own.Bounds(out min, out max);
			foreach (BoxCollider c in boxes)
			{
				Rigidbody body = c.rigidbody;
				if (c == own || !c.enabled || (body != null && !body.detectCollisions)) continue;
				c.Bounds(out cMin, out cMax);
				if (min.x < cMax.x && cMin.x < max.x && min.y < cMax.y && cMin.y < max.y && min.z < cMax.z && cMin.z < max.z
					&& Vector3.Dot(cMin + cMax - min - max, d) > 0f) return true;
			}
			return false;
		}
	}
}
