// Stand-in for UnityEngine.Random: a seeded generator (seed 0 after EngineLoop.Reset).
namespace UnityEngine
{
	public static class Random
	{
		static int s_Seed;
		static System.Random s_Random = new System.Random(0);

		public static int seed
		{
			get { return s_Seed; }
			set { InitState(value); }
		}

		public static void InitState(int pSeed)
		{
			s_Seed = pSeed;
			s_Random = new System.Random(pSeed);
		}

		/// <summary>A number in [0, 1], both ends included.</summary>
		public static float value
		{
			get { return (float)(s_Random.Next(0, 16777217) / 16777216.0); }
		}

		/// <summary>A float in [pMin, pMax], both ends included.</summary>
		public static float Range(float pMin, float pMax)
		{
			return pMin + (pMax - pMin) * value;
		}

		/// <summary>An int in [pMin, pMax), the upper end excluded; pMin when they are equal.</summary>
		public static int Range(int pMin, int pMax)
		{
			if (pMin == pMax)
			{
				return pMin;
			}
			if (pMax < pMin)
			{
				return pMax + 1 + s_Random.Next(pMin - pMax);
			}
			return s_Random.Next(pMin, pMax);
		}

		public static Vector3 insideUnitSphere
		{
			get
			{
				Vector3 lPoint;
				do
				{
					lPoint = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
				}
				while (lPoint.sqrMagnitude > 1f);
				return lPoint;
			}
		}
	}
}
