// Stand-in for UnityEngine.Random: seeded random numbers (int Range excludes max, float Range includes it).
namespace UnityEngine
{
	public static class Random
	{
		static int _seed = System.Environment.TickCount;
		static System.Random rng = new System.Random(_seed);

		public static int seed
		{
			get { return _seed; }
			set { _seed = value; rng = new System.Random(value); }
		}

		public static int Range(int min, int max) { return max > min ? min + rng.Next(max - min) : min; }

		public static float Range(float min, float max)
		{
			return min + (float)(rng.Next() / (double)(int.MaxValue - 1)) * (max - min);
		}
	}
}
