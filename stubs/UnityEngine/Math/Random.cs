// Stand-in for UnityEngine.Random: seeded pseudo-random numbers (int Range excludes max, float Range includes it).
namespace UnityEngine
{
	public static class Random
	{
		static System.Random rng = new System.Random();
		static int currentSeed;

		public static int seed
		{
			get { return currentSeed; }
			set
			{
				currentSeed = value;
				// The same seed repeats the same sequence here, but not Unity's numbers, since
				// this draws from System.Random.
				rng = new System.Random(value);
			}
		}

		public static float value { get { return (float)(rng.Next(0, 0x1000001) / (double)0x1000000); } }

		public static float Range(float min, float max) { return min + (max - min) * value; }

		public static int Range(int min, int max)
		{
			if (min == max)
				return min;
			if (max > min)
				return (int)(min + (long)(rng.NextDouble() * ((long)max - min)));
			return (int)(min - (long)(rng.NextDouble() * ((long)min - max)));
		}
	}
}
