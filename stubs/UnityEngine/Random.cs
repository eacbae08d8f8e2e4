// Stand-in for UnityEngine.Random (the engine cannot be had here): one seeded generator; tests set the seed.
namespace UnityEngine
{
	public static class Random
	{
		static int itsSeed = 1;
		static System.Random itsRandom = new System.Random(itsSeed);

		public static int seed
		{
			get { return itsSeed; }
			set
			{
				itsSeed = value;
				itsRandom = new System.Random(value);
			}
		}

		public static float value { get { return (float)itsRandom.NextDouble(); } }

		// max is exclusive
		public static int Range(int min, int max)
		{
			if (max == min)
				return min;
			return max > min ? itsRandom.Next(min, max) : itsRandom.Next(max + 1, min + 1);
		}

		public static float Range(float min, float max)
		{
			return min + (max - min) * value;
		}
	}
}
