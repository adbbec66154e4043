// Stand-in for UnityEngine.Quaternion: rotations, with Euler angles in the engine's Z, X, Y order.
using System;

namespace UnityEngine
{
	[Serializable]
	public struct Quaternion : IEquatable<Quaternion>
	{
		public float x;
		public float y;
		public float z;
		public float w;

		public Quaternion(float pX, float pY, float pZ, float pW)
		{
			x = pX;
			y = pY;
			z = pZ;
			w = pW;
		}

		public static Quaternion identity
		{
			get { return new Quaternion(0f, 0f, 0f, 1f); }
		}

		public Vector3 eulerAngles
		{
			get { return ToEuler(this); }
			set { this = Euler(value); }
		}

		public Quaternion normalized
		{
			get { return Normalize(this); }
		}

		public static Quaternion Normalize(Quaternion pQ)
		{
			float lMagnitude = Mathf.Sqrt(Dot(pQ, pQ));
			if (lMagnitude < Mathf.Epsilon)
			{
				return identity;
			}
			return new Quaternion(pQ.x / lMagnitude, pQ.y / lMagnitude, pQ.z / lMagnitude, pQ.w / lMagnitude);
		}

		public static float Dot(Quaternion pA, Quaternion pB)
		{
			return pA.x * pB.x + pA.y * pB.y + pA.z * pB.z + pA.w * pB.w;
		}

		public static Quaternion AngleAxis(float pAngle, Vector3 pAxis)
		{
			Vector3 lAxis = pAxis.normalized;
			float lHalf = pAngle * Mathf.Deg2Rad * 0.5f;
			float lSin = Mathf.Sin(lHalf);
			return new Quaternion(lAxis.x * lSin, lAxis.y * lSin, lAxis.z * lSin, Mathf.Cos(lHalf));
		}

		/// <summary>Rotates pEuler.z degrees about z, then pEuler.x about x, then pEuler.y about y.</summary>
		public static Quaternion Euler(Vector3 pEuler)
		{
			return AngleAxis(pEuler.y, Vector3.up) * AngleAxis(pEuler.x, Vector3.right) * AngleAxis(pEuler.z, Vector3.forward);
		}

		public static Quaternion Euler(float pX, float pY, float pZ)
		{
			return Euler(new Vector3(pX, pY, pZ));
		}

		static Vector3 ToEuler(Quaternion pQ)
		{
			Matrix4x4 lM = Matrix4x4.Rotate(pQ);
			float lSinX = Mathf.Clamp(-lM.m12, -1f, 1f);
			float lX = Mathf.Asin(lSinX);
			float lY;
			float lZ;
			if (Mathf.Abs(lSinX) < 0.9999f)
			{
				lY = Mathf.Atan2(lM.m02, lM.m22);
				lZ = Mathf.Atan2(lM.m10, lM.m11);
			}
			else
			{
				lY = Mathf.Atan2(-lM.m20, lM.m00);
				lZ = 0f;
			}
			return new Vector3(Wrap(lX * Mathf.Rad2Deg), Wrap(lY * Mathf.Rad2Deg), Wrap(lZ * Mathf.Rad2Deg));
		}

		static float Wrap(float pAngle)
		{
			pAngle = Mathf.Repeat(pAngle, 360f);
			return pAngle >= 359.9999f ? 0f : pAngle;
		}

		public static Quaternion Inverse(Quaternion pQ)
		{
			float lSqr = Dot(pQ, pQ);
			if (lSqr < Mathf.Epsilon)
			{
				return identity;
			}
			return new Quaternion(-pQ.x / lSqr, -pQ.y / lSqr, -pQ.z / lSqr, pQ.w / lSqr);
		}

		/// <summary>The rotation whose forward is pForward and whose up is as close to pUp as it can be.</summary>
		public static Quaternion LookRotation(Vector3 pForward, Vector3 pUp)
		{
			Vector3 lZ = pForward.normalized;
			// Unity logs a message when the viewing vector is zero; this stub returns identity
			// without any message.
			if (lZ.sqrMagnitude < 1E-10f)
			{
				return identity;
			}
			Vector3 lX = Vector3.Cross(pUp, lZ);
			if (lX.sqrMagnitude < 1E-10f)
			{
				return FromToRotation(Vector3.forward, lZ);
			}
			lX.Normalize();
			Vector3 lY = Vector3.Cross(lZ, lX);
			return FromBasis(lX, lY, lZ);
		}

		public static Quaternion LookRotation(Vector3 pForward)
		{
			return LookRotation(pForward, Vector3.up);
		}

		internal static Quaternion FromBasis(Vector3 pX, Vector3 pY, Vector3 pZ)
		{
			float lTrace = pX.x + pY.y + pZ.z;
			Quaternion lQ;
			if (lTrace > 0f)
			{
				float lS = Mathf.Sqrt(lTrace + 1f) * 2f;
				lQ = new Quaternion((pY.z - pZ.y) / lS, (pZ.x - pX.z) / lS, (pX.y - pY.x) / lS, 0.25f * lS);
			}
			else if (pX.x > pY.y && pX.x > pZ.z)
			{
				float lS = Mathf.Sqrt(1f + pX.x - pY.y - pZ.z) * 2f;
				lQ = new Quaternion(0.25f * lS, (pY.x + pX.y) / lS, (pZ.x + pX.z) / lS, (pY.z - pZ.y) / lS);
			}
			else if (pY.y > pZ.z)
			{
				float lS = Mathf.Sqrt(1f + pY.y - pX.x - pZ.z) * 2f;
				lQ = new Quaternion((pY.x + pX.y) / lS, 0.25f * lS, (pZ.y + pY.z) / lS, (pZ.x - pX.z) / lS);
			}
			else
			{
				float lS = Mathf.Sqrt(1f + pZ.z - pX.x - pY.y) * 2f;
				lQ = new Quaternion((pZ.x + pX.z) / lS, (pZ.y + pY.z) / lS, 0.25f * lS, (pX.y - pY.x) / lS);
			}
			return Normalize(lQ);
		}

		public static Quaternion FromToRotation(Vector3 pFrom, Vector3 pTo)
		{
			Vector3 lFrom = pFrom.normalized;
			Vector3 lTo = pTo.normalized;
			float lDot = Vector3.Dot(lFrom, lTo);
			if (lDot < -0.999999f)
			{
				Vector3 lAxis = Vector3.Cross(Vector3.right, lFrom);
				if (lAxis.sqrMagnitude < 1E-6f)
				{
					lAxis = Vector3.Cross(Vector3.up, lFrom);
				}
				return AngleAxis(180f, lAxis);
			}
			Vector3 lCross = Vector3.Cross(lFrom, lTo);
			return Normalize(new Quaternion(lCross.x, lCross.y, lCross.z, 1f + lDot));
		}

		public static float Angle(Quaternion pA, Quaternion pB)
		{
			float lDot = Mathf.Min(Mathf.Abs(Dot(pA, pB)), 1f);
			return lDot > 0.999999f ? 0f : Mathf.Acos(lDot) * 2f * Mathf.Rad2Deg;
		}

		public static Quaternion Lerp(Quaternion pA, Quaternion pB, float pT)
		{
			pT = Mathf.Clamp01(pT);
			float lSign = Dot(pA, pB) < 0f ? -1f : 1f;
			return Normalize(new Quaternion(pA.x + (lSign * pB.x - pA.x) * pT, pA.y + (lSign * pB.y - pA.y) * pT, pA.z + (lSign * pB.z - pA.z) * pT, pA.w + (lSign * pB.w - pA.w) * pT));
		}

		public static Quaternion Slerp(Quaternion pA, Quaternion pB, float pT)
		{
			pT = Mathf.Clamp01(pT);
			float lDot = Dot(pA, pB);
			if (lDot < 0f)
			{
				pB = new Quaternion(-pB.x, -pB.y, -pB.z, -pB.w);
				lDot = -lDot;
			}
			if (lDot > 0.9995f)
			{
				return Lerp(pA, pB, pT);
			}
			float lAngle = Mathf.Acos(lDot);
			float lSin = Mathf.Sin(lAngle);
			float lA = Mathf.Sin((1f - pT) * lAngle) / lSin;
			float lB = Mathf.Sin(pT * lAngle) / lSin;
			return new Quaternion(pA.x * lA + pB.x * lB, pA.y * lA + pB.y * lB, pA.z * lA + pB.z * lB, pA.w * lA + pB.w * lB);
		}

		public static Quaternion operator *(Quaternion pA, Quaternion pB)
		{
			return new Quaternion(
				pA.w * pB.x + pA.x * pB.w + pA.y * pB.z - pA.z * pB.y,
				pA.w * pB.y + pA.y * pB.w + pA.z * pB.x - pA.x * pB.z,
				pA.w * pB.z + pA.z * pB.w + pA.x * pB.y - pA.y * pB.x,
				pA.w * pB.w - pA.x * pB.x - pA.y * pB.y - pA.z * pB.z);
		}

		public static Vector3 operator *(Quaternion pQ, Vector3 pV)
		{
			float lX = pQ.x * 2f;
			float lY = pQ.y * 2f;
			float lZ = pQ.z * 2f;
			float lXX = pQ.x * lX;
			float lYY = pQ.y * lY;
			float lZZ = pQ.z * lZ;
			float lXY = pQ.x * lY;
			float lXZ = pQ.x * lZ;
			float lYZ = pQ.y * lZ;
			float lWX = pQ.w * lX;
			float lWY = pQ.w * lY;
			float lWZ = pQ.w * lZ;
			return new Vector3(
				(1f - (lYY + lZZ)) * pV.x + (lXY - lWZ) * pV.y + (lXZ + lWY) * pV.z,
				(lXY + lWZ) * pV.x + (1f - (lXX + lZZ)) * pV.y + (lYZ - lWX) * pV.z,
				(lXZ - lWY) * pV.x + (lYZ + lWX) * pV.y + (1f - (lXX + lYY)) * pV.z);
		}

		public static bool operator ==(Quaternion pA, Quaternion pB)
		{
			return Dot(pA, pB) > 0.999999f;
		}

		public static bool operator !=(Quaternion pA, Quaternion pB)
		{
			return !(pA == pB);
		}

		public bool Equals(Quaternion pOther)
		{
			return x.Equals(pOther.x) && y.Equals(pOther.y) && z.Equals(pOther.z) && w.Equals(pOther.w);
		}

		public override bool Equals(object pOther)
		{
			return pOther is Quaternion && Equals((Quaternion)pOther);
		}

		public override int GetHashCode()
		{
			return x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2) ^ (w.GetHashCode() >> 1);
		}

		public override string ToString()
		{
			return string.Format(System.Globalization.CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1}, {3:F1})", x, y, z, w);
		}
	}
}
