// Stand-in for UnityEngine.Mathf: float maths as the engine defines it.
using System;

namespace UnityEngine
{
	public static class Mathf
	{
		public const float PI = (float)Math.PI;
		public const float Infinity = float.PositiveInfinity;
		public const float Deg2Rad = PI / 180f;
		public const float Rad2Deg = 180f / PI;
		public static readonly float Epsilon = float.Epsilon;

		public static float Sin(float pF) { return (float)Math.Sin(pF); }
		public static float Cos(float pF) { return (float)Math.Cos(pF); }
		public static float Tan(float pF) { return (float)Math.Tan(pF); }
		public static float Asin(float pF) { return (float)Math.Asin(pF); }
		public static float Acos(float pF) { return (float)Math.Acos(pF); }
		public static float Atan(float pF) { return (float)Math.Atan(pF); }
		public static float Atan2(float pY, float pX) { return (float)Math.Atan2(pY, pX); }
		public static float Sqrt(float pF) { return (float)Math.Sqrt(pF); }
		public static float Abs(float pF) { return Math.Abs(pF); }
		public static int Abs(int pValue) { return Math.Abs(pValue); }
		public static float Sign(float pF) { return pF >= 0f ? 1f : -1f; }
		public static float Floor(float pF) { return (float)Math.Floor(pF); }
		public static float Round(float pF) { return (float)Math.Round(pF, MidpointRounding.ToEven); }
		public static int FloorToInt(float pF) { return (int)Math.Floor(pF); }
		public static int CeilToInt(float pF) { return (int)Math.Ceiling(pF); }
		public static int RoundToInt(float pF) { return (int)Math.Round(pF, MidpointRounding.ToEven); }

		public static float Min(float pA, float pB) { return pA < pB ? pA : pB; }
		public static int Min(int pA, int pB) { return pA < pB ? pA : pB; }
		public static float Max(float pA, float pB) { return pA > pB ? pA : pB; }
		public static int Max(int pA, int pB) { return pA > pB ? pA : pB; }

		public static float Min(params float[] pValues)
		{
			float lMin = pValues.Length > 0 ? pValues[0] : 0f;
			foreach (float lValue in pValues)
			{
				lMin = lValue < lMin ? lValue : lMin;
			}
			return lMin;
		}

		public static float Max(params float[] pValues)
		{
			float lMax = pValues.Length > 0 ? pValues[0] : 0f;
			foreach (float lValue in pValues)
			{
				lMax = lValue > lMax ? lValue : lMax;
			}
			return lMax;
		}

		public static float Clamp(float pValue, float pMin, float pMax)
		{
			return pValue < pMin ? pMin : (pValue > pMax ? pMax : pValue);
		}

		public static int Clamp(int pValue, int pMin, int pMax)
		{
			return pValue < pMin ? pMin : (pValue > pMax ? pMax : pValue);
		}

		public static float Clamp01(float pValue)
		{
			return Clamp(pValue, 0f, 1f);
		}

		public static float Lerp(float pA, float pB, float pT)
		{
			return pA + (pB - pA) * Clamp01(pT);
		}

		public static float LerpUnclamped(float pA, float pB, float pT)
		{
			return pA + (pB - pA) * pT;
		}

		public static float Repeat(float pT, float pLength)
		{
			return Clamp(pT - Floor(pT / pLength) * pLength, 0f, pLength);
		}

		public static float DeltaAngle(float pCurrent, float pTarget)
		{
			float lDelta = Repeat(pTarget - pCurrent, 360f);
			return lDelta > 180f ? lDelta - 360f : lDelta;
		}

		public static float LerpAngle(float pA, float pB, float pT)
		{
			return pA + DeltaAngle(pA, pB) * Clamp01(pT);
		}

		public static float MoveTowards(float pCurrent, float pTarget, float pMaxDelta)
		{
			return Abs(pTarget - pCurrent) <= pMaxDelta ? pTarget : pCurrent + Sign(pTarget - pCurrent) * pMaxDelta;
		}

		public static bool Approximately(float pA, float pB)
		{
			return Abs(pB - pA) < Max(1E-06f * Max(Abs(pA), Abs(pB)), Epsilon * 8f);
		}
	}
}
