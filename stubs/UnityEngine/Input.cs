// Stand-in for UnityEngine.Input: mouse, touches, tilt and device orientation, set by the host before each frame.
namespace UnityEngine
{
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public enum DeviceOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, FaceUp, FaceDown }

	public struct Touch
	{
		public int fingerId;
		public Vector2 position;
		public Vector2 deltaPosition;
		public float deltaTime;
		public int tapCount;
		public TouchPhase phase;
	}

	public struct AccelerationEvent
	{
		public Vector3 acceleration;
		public float deltaTime;
	}

	public static class Input
	{
		static bool[] buttonDown = new bool[3];
		static int[] pressFrame = { -1, -1, -1 };
		static Touch[] _touches = new Touch[0];
		static AccelerationEvent[] _accelerationEvents = new AccelerationEvent[0];

		public static Vector3 mousePosition;
		public static Vector3 acceleration { get; private set; }
		public static DeviceOrientation deviceOrientation { get; private set; }

		/// <summary>
		/// Unity's Input has no setter like this one. Here the host supplies the button state, and
		/// the frame recorded on a fresh press is the frame in which GetMouseButtonDown reports
		/// true.
		/// </summary>
		public static void SetMouseButton(int button, bool down)
		{
			if (down && !buttonDown[button]) pressFrame[button] = Time.frameCount;
			buttonDown[button] = down;
		}

		public static bool GetMouseButton(int button) { return buttonDown[button]; }
		public static bool GetMouseButtonDown(int button) { return buttonDown[button] && pressFrame[button] == Time.frameCount; }

		public static void SetTouches(Touch[] touches) { _touches = touches ?? new Touch[0]; }
		public static Touch[] touches { get { return (Touch[])_touches.Clone(); } }
		public static int touchCount { get { return _touches.Length; } }
		public static Touch GetTouch(int index) { return _touches[index]; }

		public static void SetAcceleration(Vector3 a)
		{
			acceleration = a;
			// The list holds only the reading from the last SetAcceleration, timed with the
			// current frame's deltaTime, while Unity lists every reading taken since the previous
			// frame.
			_accelerationEvents = new AccelerationEvent[] { new AccelerationEvent { acceleration = a, deltaTime = Time.deltaTime } };
		}
		public static AccelerationEvent[] accelerationEvents { get { return (AccelerationEvent[])_accelerationEvents.Clone(); } }

		public static void SetDeviceOrientation(DeviceOrientation o) { deviceOrientation = o; }
	}
}
