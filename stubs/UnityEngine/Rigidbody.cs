// Stand-in for UnityEngine.Rigidbody: a body that moves and turns by its velocities each frame, slowed by drag; no gravity, no contacts.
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
			if (velocity != Vector3.zero) t.position += velocity * dt;
			float w = angularVelocity.magnitude;
			if (w > 0f) t.rotation = Quaternion.AngleAxis(w * dt * Mathf.Rad2Deg, angularVelocity) * t.rotation;
			velocity *= Mathf.Max(0f, 1f - drag * dt);
			angularVelocity *= Mathf.Max(0f, 1f - angularDrag * dt);
		}
	}
}
