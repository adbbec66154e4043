// Stand-in for UnityEngine.Vector2 and Vector4: 2D and 4D vectors with the engine's operations.
using System;

namespace UnityEngine
{
	[Serializable]
	public struct Vector2 : IEquatable<Vector2>
	{
		public float x;
		public float y;

		public Vector2(float pX, float pY)
		{
			x = pX;
			y = pY;
		}

		public static Vector2 zero { get { return new Vector2(0f, 0f); } }
		public static Vector2 one { get { return new Vector2(1f, 1f); } }
		public static Vector2 up { get { return new Vector2(0f, 1f); } }
		public static Vector2 right { get { return new Vector2(1f, 0f); } }

		public float magnitude
		{
			get { return Mathf.Sqrt(x * x + y * y); }
		}

		public float sqrMagnitude
		{
			get { return x * x + y * y; }
		}

		public Vector2 normalized
		{
			get
			{
				float lMagnitude = magnitude;
				return lMagnitude > 1E-05f ? this / lMagnitude : zero;
			}
		}

		public void Set(float pX, float pY)
		{
			x = pX;
			y = pY;
		}

		public static float Distance(Vector2 pA, Vector2 pB)
		{
			return (pA - pB).magnitude;
		}

		public static float Dot(Vector2 pA, Vector2 pB)
		{
			return pA.x * pB.x + pA.y * pB.y;
		}

		public static Vector2 Lerp(Vector2 pA, Vector2 pB, float pT)
		{
			pT = Mathf.Clamp01(pT);
			return new Vector2(pA.x + (pB.x - pA.x) * pT, pA.y + (pB.y - pA.y) * pT);
		}

		public static Vector2 Scale(Vector2 pA, Vector2 pB)
		{
			return new Vector2(pA.x * pB.x, pA.y * pB.y);
		}

		public static Vector2 operator +(Vector2 pA, Vector2 pB) { return new Vector2(pA.x + pB.x, pA.y + pB.y); }
		public static Vector2 operator -(Vector2 pA, Vector2 pB) { return new Vector2(pA.x - pB.x, pA.y - pB.y); }
		public static Vector2 operator -(Vector2 pA) { return new Vector2(-pA.x, -pA.y); }
		public static Vector2 operator *(Vector2 pA, float pD) { return new Vector2(pA.x * pD, pA.y * pD); }
		public static Vector2 operator *(float pD, Vector2 pA) { return new Vector2(pA.x * pD, pA.y * pD); }
		public static Vector2 operator /(Vector2 pA, float pD) { return new Vector2(pA.x / pD, pA.y / pD); }

		public static bool operator ==(Vector2 pA, Vector2 pB)
		{
			return (pA - pB).sqrMagnitude < 9.99999944E-11f;
		}

		public static bool operator !=(Vector2 pA, Vector2 pB)
		{
			return !(pA == pB);
		}

		public static implicit operator Vector2(Vector3 pValue)
		{
			return new Vector2(pValue.x, pValue.y);
		}

		public static implicit operator Vector3(Vector2 pValue)
		{
			return new Vector3(pValue.x, pValue.y, 0f);
		}

		public bool Equals(Vector2 pOther)
		{
			return x.Equals(pOther.x) && y.Equals(pOther.y);
		}

		public override bool Equals(object pOther)
		{
			return pOther is Vector2 && Equals((Vector2)pOther);
		}

		public override int GetHashCode()
		{
			return x.GetHashCode() ^ (y.GetHashCode() << 2);
		}

		public override string ToString()
		{
			return string.Format(System.Globalization.CultureInfo.InvariantCulture, "({0:F1}, {1:F1})", x, y);
		}
	}

	/// <summary>
	/// Unlike Unity, this Vector4 has no magnitude, normalized, Dot, Lerp, Scale, division or unary
	/// minus, and Vector2 above has no indexer, so code using them compiles against Unity but not
	/// against this stub.
	/// </summary>
	[Serializable]
	public struct Vector4 : IEquatable<Vector4>
	{
		public float x;
		public float y;
		public float z;
		public float w;

		public Vector4(float pX, float pY, float pZ, float pW)
		{
			x = pX;
			y = pY;
			z = pZ;
			w = pW;
		}

		public static Vector4 zero { get { return new Vector4(0f, 0f, 0f, 0f); } }
		public static Vector4 one { get { return new Vector4(1f, 1f, 1f, 1f); } }

		public float this[int pIndex]
		{
			get { return pIndex == 0 ? x : (pIndex == 1 ? y : (pIndex == 2 ? z : (pIndex == 3 ? w : throw new IndexOutOfRangeException("Invalid Vector4 index!")))); }
			set
			{
				switch (pIndex)
				{
					case 0: x = value; break;
					case 1: y = value; break;
					case 2: z = value; break;
					case 3: w = value; break;
					default: throw new IndexOutOfRangeException("Invalid Vector4 index!");
				}
			}
		}

		public static Vector4 operator +(Vector4 pA, Vector4 pB) { return new Vector4(pA.x + pB.x, pA.y + pB.y, pA.z + pB.z, pA.w + pB.w); }
		public static Vector4 operator -(Vector4 pA, Vector4 pB) { return new Vector4(pA.x - pB.x, pA.y - pB.y, pA.z - pB.z, pA.w - pB.w); }
		public static Vector4 operator *(Vector4 pA, float pD) { return new Vector4(pA.x * pD, pA.y * pD, pA.z * pD, pA.w * pD); }

		public static bool operator ==(Vector4 pA, Vector4 pB)
		{
			Vector4 lDelta = pA - pB;
			return lDelta.x * lDelta.x + lDelta.y * lDelta.y + lDelta.z * lDelta.z + lDelta.w * lDelta.w < 9.99999944E-11f;
		}

		public static bool operator !=(Vector4 pA, Vector4 pB)
		{
			return !(pA == pB);
		}

		public static implicit operator Vector4(Vector3 pValue)
		{
			return new Vector4(pValue.x, pValue.y, pValue.z, 0f);
		}

		public static implicit operator Vector3(Vector4 pValue)
		{
			return new Vector3(pValue.x, pValue.y, pValue.z);
		}

		public static implicit operator Vector4(Vector2 pValue)
		{
			return new Vector4(pValue.x, pValue.y, 0f, 0f);
		}

		public static implicit operator Vector2(Vector4 pValue)
		{
			return new Vector2(pValue.x, pValue.y);
		}

		public bool Equals(Vector4 pOther)
		{
			return x.Equals(pOther.x) && y.Equals(pOther.y) && z.Equals(pOther.z) && w.Equals(pOther.w);
		}

		public override bool Equals(object pOther)
		{
			return pOther is Vector4 && Equals((Vector4)pOther);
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
