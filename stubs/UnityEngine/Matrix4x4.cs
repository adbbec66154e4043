// Stand-in for UnityEngine.Matrix4x4: a 4x4 matrix (row, column) for transforms, computed for real.
using System;

namespace UnityEngine
{
	[Serializable]
	public struct Matrix4x4
	{
		public float m00, m01, m02, m03;
		public float m10, m11, m12, m13;
		public float m20, m21, m22, m23;
		public float m30, m31, m32, m33;

		public static Matrix4x4 identity
		{
			get
			{
				Matrix4x4 lM = new Matrix4x4();
				lM.m00 = 1f;
				lM.m11 = 1f;
				lM.m22 = 1f;
				lM.m33 = 1f;
				return lM;
			}
		}

		/// <summary>
		/// Row and column are checked only through their sum row * 4 + column, so (0, 5) reads m11
		/// and (1, -1) reads m03. Unity indexes by row + column * 4 and throws
		/// IndexOutOfRangeException for both of those pairs.
		/// </summary>
		public float this[int pRow, int pColumn]
		{
			get
			{
				switch (pRow * 4 + pColumn)
				{
					case 0: return m00;
					case 1: return m01;
					case 2: return m02;
					case 3: return m03;
					case 4: return m10;
					case 5: return m11;
					case 6: return m12;
					case 7: return m13;
					case 8: return m20;
					case 9: return m21;
					case 10: return m22;
					case 11: return m23;
					case 12: return m30;
					case 13: return m31;
					case 14: return m32;
					case 15: return m33;
					default: throw new IndexOutOfRangeException("Invalid matrix index!");
				}
			}
			set
			{
				switch (pRow * 4 + pColumn)
				{
					case 0: m00 = value; break;
					case 1: m01 = value; break;
					case 2: m02 = value; break;
					case 3: m03 = value; break;
					case 4: m10 = value; break;
					case 5: m11 = value; break;
					case 6: m12 = value; break;
					case 7: m13 = value; break;
					case 8: m20 = value; break;
					case 9: m21 = value; break;
					case 10: m22 = value; break;
					case 11: m23 = value; break;
					case 12: m30 = value; break;
					case 13: m31 = value; break;
					case 14: m32 = value; break;
					case 15: m33 = value; break;
					default: throw new IndexOutOfRangeException("Invalid matrix index!");
				}
			}
		}

		public static Matrix4x4 Rotate(Quaternion pQ)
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
			Matrix4x4 lM = identity;
			lM.m00 = 1f - (lYY + lZZ);
			lM.m01 = lXY - lWZ;
			lM.m02 = lXZ + lWY;
			lM.m10 = lXY + lWZ;
			lM.m11 = 1f - (lXX + lZZ);
			lM.m12 = lYZ - lWX;
			lM.m20 = lXZ - lWY;
			lM.m21 = lYZ + lWX;
			lM.m22 = 1f - (lXX + lYY);
			return lM;
		}

		/// <summary>Translation, rotation and scale: a point is scaled, then rotated, then moved.</summary>
		public static Matrix4x4 TRS(Vector3 pPosition, Quaternion pRotation, Vector3 pScale)
		{
			Matrix4x4 lM = Rotate(pRotation);
			lM.m00 *= pScale.x;
			lM.m10 *= pScale.x;
			lM.m20 *= pScale.x;
			lM.m01 *= pScale.y;
			lM.m11 *= pScale.y;
			lM.m21 *= pScale.y;
			lM.m02 *= pScale.z;
			lM.m12 *= pScale.z;
			lM.m22 *= pScale.z;
			lM.m03 = pPosition.x;
			lM.m13 = pPosition.y;
			lM.m23 = pPosition.z;
			return lM;
		}

		public Vector3 MultiplyPoint(Vector3 pPoint)
		{
			float lX = m00 * pPoint.x + m01 * pPoint.y + m02 * pPoint.z + m03;
			float lY = m10 * pPoint.x + m11 * pPoint.y + m12 * pPoint.z + m13;
			float lZ = m20 * pPoint.x + m21 * pPoint.y + m22 * pPoint.z + m23;
			float lW = m30 * pPoint.x + m31 * pPoint.y + m32 * pPoint.z + m33;
			return new Vector3(lX / lW, lY / lW, lZ / lW);
		}

		public Vector3 MultiplyVector(Vector3 pVector)
		{
			return new Vector3(m00 * pVector.x + m01 * pVector.y + m02 * pVector.z, m10 * pVector.x + m11 * pVector.y + m12 * pVector.z, m20 * pVector.x + m21 * pVector.y + m22 * pVector.z);
		}

		public static Matrix4x4 operator *(Matrix4x4 pA, Matrix4x4 pB)
		{
			Matrix4x4 lM = new Matrix4x4();
			for (int lRow = 0; lRow < 4; lRow++)
			{
				for (int lColumn = 0; lColumn < 4; lColumn++)
				{
					lM[lRow, lColumn] = pA[lRow, 0] * pB[0, lColumn] + pA[lRow, 1] * pB[1, lColumn] + pA[lRow, 2] * pB[2, lColumn] + pA[lRow, 3] * pB[3, lColumn];
				}
			}
			return lM;
		}

		public static Vector4 operator *(Matrix4x4 pM, Vector4 pV)
		{
			return new Vector4(
				pM.m00 * pV.x + pM.m01 * pV.y + pM.m02 * pV.z + pM.m03 * pV.w,
				pM.m10 * pV.x + pM.m11 * pV.y + pM.m12 * pV.z + pM.m13 * pV.w,
				pM.m20 * pV.x + pM.m21 * pV.y + pM.m22 * pV.z + pM.m23 * pV.w,
				pM.m30 * pV.x + pM.m31 * pV.y + pM.m32 * pV.z + pM.m33 * pV.w);
		}

		/// <summary>The inverse by cofactors; a singular matrix gives the zero matrix.</summary>
		public Matrix4x4 inverse
		{
			get
			{
				float[] lA = new float[16];
				for (int i = 0; i < 16; i++)
				{
					lA[i] = this[i / 4, i % 4];
				}
				float[] lInv = new float[16];
				lInv[0] = lA[5] * lA[10] * lA[15] - lA[5] * lA[11] * lA[14] - lA[9] * lA[6] * lA[15] + lA[9] * lA[7] * lA[14] + lA[13] * lA[6] * lA[11] - lA[13] * lA[7] * lA[10];
				lInv[4] = -lA[4] * lA[10] * lA[15] + lA[4] * lA[11] * lA[14] + lA[8] * lA[6] * lA[15] - lA[8] * lA[7] * lA[14] - lA[12] * lA[6] * lA[11] + lA[12] * lA[7] * lA[10];
				lInv[8] = lA[4] * lA[9] * lA[15] - lA[4] * lA[11] * lA[13] - lA[8] * lA[5] * lA[15] + lA[8] * lA[7] * lA[13] + lA[12] * lA[5] * lA[11] - lA[12] * lA[7] * lA[9];
				lInv[12] = -lA[4] * lA[9] * lA[14] + lA[4] * lA[10] * lA[13] + lA[8] * lA[5] * lA[14] - lA[8] * lA[6] * lA[13] - lA[12] * lA[5] * lA[10] + lA[12] * lA[6] * lA[9];
				lInv[1] = -lA[1] * lA[10] * lA[15] + lA[1] * lA[11] * lA[14] + lA[9] * lA[2] * lA[15] - lA[9] * lA[3] * lA[14] - lA[13] * lA[2] * lA[11] + lA[13] * lA[3] * lA[10];
				lInv[5] = lA[0] * lA[10] * lA[15] - lA[0] * lA[11] * lA[14] - lA[8] * lA[2] * lA[15] + lA[8] * lA[3] * lA[14] + lA[12] * lA[2] * lA[11] - lA[12] * lA[3] * lA[10];
				lInv[9] = -lA[0] * lA[9] * lA[15] + lA[0] * lA[11] * lA[13] + lA[8] * lA[1] * lA[15] - lA[8] * lA[3] * lA[13] - lA[12] * lA[1] * lA[11] + lA[12] * lA[3] * lA[9];
				lInv[13] = lA[0] * lA[9] * lA[14] - lA[0] * lA[10] * lA[13] - lA[8] * lA[1] * lA[14] + lA[8] * lA[2] * lA[13] + lA[12] * lA[1] * lA[10] - lA[12] * lA[2] * lA[9];
				lInv[2] = lA[1] * lA[6] * lA[15] - lA[1] * lA[7] * lA[14] - lA[5] * lA[2] * lA[15] + lA[5] * lA[3] * lA[14] + lA[13] * lA[2] * lA[7] - lA[13] * lA[3] * lA[6];
				lInv[6] = -lA[0] * lA[6] * lA[15] + lA[0] * lA[7] * lA[14] + lA[4] * lA[2] * lA[15] - lA[4] * lA[3] * lA[14] - lA[12] * lA[2] * lA[7] + lA[12] * lA[3] * lA[6];
				lInv[10] = lA[0] * lA[5] * lA[15] - lA[0] * lA[7] * lA[13] - lA[4] * lA[1] * lA[15] + lA[4] * lA[3] * lA[13] + lA[12] * lA[1] * lA[7] - lA[12] * lA[3] * lA[5];
				lInv[14] = -lA[0] * lA[5] * lA[14] + lA[0] * lA[6] * lA[13] + lA[4] * lA[1] * lA[14] - lA[4] * lA[2] * lA[13] - lA[12] * lA[1] * lA[6] + lA[12] * lA[2] * lA[5];
				lInv[3] = -lA[1] * lA[6] * lA[11] + lA[1] * lA[7] * lA[10] + lA[5] * lA[2] * lA[11] - lA[5] * lA[3] * lA[10] - lA[9] * lA[2] * lA[7] + lA[9] * lA[3] * lA[6];
				lInv[7] = lA[0] * lA[6] * lA[11] - lA[0] * lA[7] * lA[10] - lA[4] * lA[2] * lA[11] + lA[4] * lA[3] * lA[10] + lA[8] * lA[2] * lA[7] - lA[8] * lA[3] * lA[6];
				lInv[11] = -lA[0] * lA[5] * lA[11] + lA[0] * lA[7] * lA[9] + lA[4] * lA[1] * lA[11] - lA[4] * lA[3] * lA[9] - lA[8] * lA[1] * lA[7] + lA[8] * lA[3] * lA[5];
				lInv[15] = lA[0] * lA[5] * lA[10] - lA[0] * lA[6] * lA[9] - lA[4] * lA[1] * lA[10] + lA[4] * lA[2] * lA[9] + lA[8] * lA[1] * lA[6] - lA[8] * lA[2] * lA[5];
				float lDeterminant = lA[0] * lInv[0] + lA[1] * lInv[4] + lA[2] * lInv[8] + lA[3] * lInv[12];
				Matrix4x4 lM = new Matrix4x4();
				if (lDeterminant == 0f)
				{
					return lM;
				}
				for (int i = 0; i < 16; i++)
				{
					lM[i / 4, i % 4] = lInv[i] / lDeterminant;
				}
				return lM;
			}
		}

		public override string ToString()
		{
			return string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:F5}\t{1:F5}\t{2:F5}\t{3:F5}\n{4:F5}\t{5:F5}\t{6:F5}\t{7:F5}\n{8:F5}\t{9:F5}\t{10:F5}\t{11:F5}\n{12:F5}\t{13:F5}\t{14:F5}\t{15:F5}\n", m00, m01, m02, m03, m10, m11, m12, m13, m20, m21, m22, m23, m30, m31, m32, m33);
		}
	}
}
