// Stand-in for the engine's Random: uniform random numbers from System.Random.
namespace UnityEngine
{
	public static class Random
	{
		static readonly System.Random rng = new System.Random();

		public static float Range(float min, float max) { return min + (max - min) * (float)rng.NextDouble(); }

		// The maximum is excluded; an empty range gives min.
		public static int Range(int min, int max)
		{
			if (min == max) return min;
			if (min > max) return rng.Next(max + 1, min + 1);
			return rng.Next(min, max);
		}
	}
}
