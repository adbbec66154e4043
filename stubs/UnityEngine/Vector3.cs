// Stand-in for UnityEngine.Vector3: a 3D vector with the engine's operations.
using System;

namespace UnityEngine
{
	[Serializable]
	public struct Vector3 : IEquatable<Vector3>
	{
		public float x;
		public float y;
		public float z;

		public Vector3(float pX, float pY, float pZ)
		{
			x = pX;
			y = pY;
			z = pZ;
		}

		public Vector3(float pX, float pY)
		{
			x = pX;
			y = pY;
			z = 0f;
		}

		public static Vector3 zero { get { return new Vector3(0f, 0f, 0f); } }
		public static Vector3 one { get { return new Vector3(1f, 1f, 1f); } }
		public static Vector3 up { get { return new Vector3(0f, 1f, 0f); } }
		public static Vector3 down { get { return new Vector3(0f, -1f, 0f); } }
		public static Vector3 forward { get { return new Vector3(0f, 0f, 1f); } }
		public static Vector3 back { get { return new Vector3(0f, 0f, -1f); } }
		public static Vector3 right { get { return new Vector3(1f, 0f, 0f); } }
		public static Vector3 left { get { return new Vector3(-1f, 0f, 0f); } }

		public float this[int pIndex]
		{
			get { return pIndex == 0 ? x : (pIndex == 1 ? y : (pIndex == 2 ? z : throw new IndexOutOfRangeException("Invalid Vector3 index!"))); }
			set
			{
				switch (pIndex)
				{
					case 0: x = value; break;
					case 1: y = value; break;
					case 2: z = value; break;
					default: throw new IndexOutOfRangeException("Invalid Vector3 index!");
				}
			}
		}

		public float magnitude
		{
			get { return Mathf.Sqrt(x * x + y * y + z * z); }
		}

		public float sqrMagnitude
		{
			get { return x * x + y * y + z * z; }
		}

		public Vector3 normalized
		{
			get { return Normalize(this); }
		}

		public void Set(float pX, float pY, float pZ)
		{
			x = pX;
			y = pY;
			z = pZ;
		}

		public void Normalize()
		{
			this = Normalize(this);
		}

		public static Vector3 Normalize(Vector3 pValue)
		{
			float lMagnitude = pValue.magnitude;
			return lMagnitude > 1E-05f ? pValue / lMagnitude : zero;
		}

		public static float Dot(Vector3 pA, Vector3 pB)
		{
			return pA.x * pB.x + pA.y * pB.y + pA.z * pB.z;
		}

		public static Vector3 Cross(Vector3 pA, Vector3 pB)
		{
			return new Vector3(pA.y * pB.z - pA.z * pB.y, pA.z * pB.x - pA.x * pB.z, pA.x * pB.y - pA.y * pB.x);
		}

		public static float Distance(Vector3 pA, Vector3 pB)
		{
			return (pA - pB).magnitude;
		}

		public static float SqrMagnitude(Vector3 pValue)
		{
			return pValue.sqrMagnitude;
		}

		public static Vector3 Scale(Vector3 pA, Vector3 pB)
		{
			return new Vector3(pA.x * pB.x, pA.y * pB.y, pA.z * pB.z);
		}

		public void Scale(Vector3 pScale)
		{
			this = Scale(this, pScale);
		}

		public static Vector3 Lerp(Vector3 pA, Vector3 pB, float pT)
		{
			return LerpUnclamped(pA, pB, Mathf.Clamp01(pT));
		}

		public static Vector3 LerpUnclamped(Vector3 pA, Vector3 pB, float pT)
		{
			return new Vector3(pA.x + (pB.x - pA.x) * pT, pA.y + (pB.y - pA.y) * pT, pA.z + (pB.z - pA.z) * pT);
		}

		/// <summary>Turns the direction from pA towards pB and blends the lengths.</summary>
		public static Vector3 Slerp(Vector3 pA, Vector3 pB, float pT)
		{
			pT = Mathf.Clamp01(pT);
			float lLength = Mathf.Lerp(pA.magnitude, pB.magnitude, pT);
			Vector3 lA = pA.normalized;
			Vector3 lB = pB.normalized;
			float lDot = Mathf.Clamp(Dot(lA, lB), -1f, 1f);
			float lAngle = (float)Math.Acos(lDot) * pT;
			Vector3 lOrtho = lB - lA * lDot;
			if (lOrtho.sqrMagnitude < 1E-10f)
			{
				lOrtho = Cross(lA, Mathf.Abs(lA.x) < 0.9f ? right : up);
			}
			Vector3 lDirection = lA * Mathf.Cos(lAngle) + lOrtho.normalized * Mathf.Sin(lAngle);
			return lDirection * lLength;
		}

		public static Vector3 MoveTowards(Vector3 pCurrent, Vector3 pTarget, float pMaxDistanceDelta)
		{
			Vector3 lDelta = pTarget - pCurrent;
			float lDistance = lDelta.magnitude;
			if (lDistance <= pMaxDistanceDelta || lDistance == 0f)
			{
				return pTarget;
			}
			return pCurrent + lDelta / lDistance * pMaxDistanceDelta;
		}

		public static Vector3 Reflect(Vector3 pDirection, Vector3 pNormal)
		{
			return -2f * Dot(pNormal, pDirection) * pNormal + pDirection;
		}

		public static Vector3 Project(Vector3 pVector, Vector3 pOnNormal)
		{
			float lSqr = Dot(pOnNormal, pOnNormal);
			return lSqr < Mathf.Epsilon ? zero : pOnNormal * Dot(pVector, pOnNormal) / lSqr;
		}

		public static float Angle(Vector3 pFrom, Vector3 pTo)
		{
			float lDenominator = Mathf.Sqrt(pFrom.sqrMagnitude * pTo.sqrMagnitude);
			if (lDenominator < 1E-15f)
			{
				return 0f;
			}
			return (float)Math.Acos(Mathf.Clamp(Dot(pFrom, pTo) / lDenominator, -1f, 1f)) * Mathf.Rad2Deg;
		}

		public static Vector3 Min(Vector3 pA, Vector3 pB)
		{
			return new Vector3(Mathf.Min(pA.x, pB.x), Mathf.Min(pA.y, pB.y), Mathf.Min(pA.z, pB.z));
		}

		public static Vector3 Max(Vector3 pA, Vector3 pB)
		{
			return new Vector3(Mathf.Max(pA.x, pB.x), Mathf.Max(pA.y, pB.y), Mathf.Max(pA.z, pB.z));
		}

		public static Vector3 operator +(Vector3 pA, Vector3 pB) { return new Vector3(pA.x + pB.x, pA.y + pB.y, pA.z + pB.z); }
		public static Vector3 operator -(Vector3 pA, Vector3 pB) { return new Vector3(pA.x - pB.x, pA.y - pB.y, pA.z - pB.z); }
		public static Vector3 operator -(Vector3 pA) { return new Vector3(-pA.x, -pA.y, -pA.z); }
		public static Vector3 operator *(Vector3 pA, float pD) { return new Vector3(pA.x * pD, pA.y * pD, pA.z * pD); }
		public static Vector3 operator *(float pD, Vector3 pA) { return new Vector3(pA.x * pD, pA.y * pD, pA.z * pD); }
		public static Vector3 operator /(Vector3 pA, float pD) { return new Vector3(pA.x / pD, pA.y / pD, pA.z / pD); }

		public static bool operator ==(Vector3 pA, Vector3 pB)
		{
			return (pA - pB).sqrMagnitude < 9.99999944E-11f;
		}

		public static bool operator !=(Vector3 pA, Vector3 pB)
		{
			return !(pA == pB);
		}

		public bool Equals(Vector3 pOther)
		{
			return x.Equals(pOther.x) && y.Equals(pOther.y) && z.Equals(pOther.z);
		}

		public override bool Equals(object pOther)
		{
			return pOther is Vector3 && Equals((Vector3)pOther);
		}

		public override int GetHashCode()
		{
			return x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2);
		}

		public override string ToString()
		{
			return string.Format(System.Globalization.CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1})", x, y, z);
		}

		public string ToString(string pFormat)
		{
			return "(" + x.ToString(pFormat, System.Globalization.CultureInfo.InvariantCulture) + ", " + y.ToString(pFormat, System.Globalization.CultureInfo.InvariantCulture) + ", " + z.ToString(pFormat, System.Globalization.CultureInfo.InvariantCulture) + ")";
		}
	}
}
