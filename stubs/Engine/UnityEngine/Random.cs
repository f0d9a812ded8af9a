// Stand-in for UnityEngine (the Unity engine is not here): Random, on System.Random.
namespace UnityEngine
{
	public static class Random
	{
		private static System.Random s_random = new System.Random();

		public static int seed { set { s_random = new System.Random(value); } }
		public static float value { get { return (float)s_random.NextDouble(); } }

		// Inclusive of both ends for floats; max exclusive for ints, as Unity does.
		public static float Range(float min, float max) { return min + (float)s_random.NextDouble() * (max - min); }
		public static int Range(int min, int max) { return max <= min ? min : s_random.Next(min, max); }
	}
}
