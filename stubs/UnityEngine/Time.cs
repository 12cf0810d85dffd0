// Stand-in for UnityEngine.Time: virtual time, a fixed 1/30 s per frame, advanced only by Engine.Step.
namespace UnityEngine
{
	public class Time
	{
		static int frames;

		public static float deltaTime { get { return 1f / 30f; } }
		public static float time { get { return (float)(frames / 30.0); } }
		public static float realtimeSinceStartup { get { return time; } }
		public static int frameCount
		{
			get { return frames; }
			internal set { frames = value; }
		}
	}
}
