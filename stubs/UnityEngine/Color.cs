// Stand-in for UnityEngine.Color and Color32: colours as four floats or four bytes.
using System;

namespace UnityEngine
{
	/// <summary>
	/// Colours as four floats (Color) or four bytes (Color32), with implicit conversions between
	/// them: a float channel is clamped to 0..1, scaled by 255 and rounded to a byte, and a byte is
	/// divided by 255. Color also converts to and from Vector4, and its == and GetHashCode go
	/// through that conversion, while Equals compares the four floats exactly.
	/// </summary>
	[Serializable]
	public struct Color : IEquatable<Color>
	{
		public float r;
		public float g;
		public float b;
		public float a;

		public Color(float pR, float pG, float pB, float pA)
		{
			r = pR;
			g = pG;
			b = pB;
			a = pA;
		}

		public Color(float pR, float pG, float pB) : this(pR, pG, pB, 1f)
		{
		}

		public static Color white { get { return new Color(1f, 1f, 1f, 1f); } }
		public static Color black { get { return new Color(0f, 0f, 0f, 1f); } }
		public static Color red { get { return new Color(1f, 0f, 0f, 1f); } }
		public static Color green { get { return new Color(0f, 1f, 0f, 1f); } }
		public static Color blue { get { return new Color(0f, 0f, 1f, 1f); } }
		public static Color yellow { get { return new Color(1f, 0.921568632f, 0.0156862754f, 1f); } }
		public static Color cyan { get { return new Color(0f, 1f, 1f, 1f); } }
		public static Color magenta { get { return new Color(1f, 0f, 1f, 1f); } }
		public static Color gray { get { return new Color(0.5f, 0.5f, 0.5f, 1f); } }
		public static Color grey { get { return new Color(0.5f, 0.5f, 0.5f, 1f); } }
		public static Color clear { get { return new Color(0f, 0f, 0f, 0f); } }

		public static Color Lerp(Color pA, Color pB, float pT)
		{
			pT = Mathf.Clamp01(pT);
			return new Color(pA.r + (pB.r - pA.r) * pT, pA.g + (pB.g - pA.g) * pT, pA.b + (pB.b - pA.b) * pT, pA.a + (pB.a - pA.a) * pT);
		}

		public static Color operator +(Color pA, Color pB) { return new Color(pA.r + pB.r, pA.g + pB.g, pA.b + pB.b, pA.a + pB.a); }
		public static Color operator -(Color pA, Color pB) { return new Color(pA.r - pB.r, pA.g - pB.g, pA.b - pB.b, pA.a - pB.a); }
		public static Color operator *(Color pA, Color pB) { return new Color(pA.r * pB.r, pA.g * pB.g, pA.b * pB.b, pA.a * pB.a); }
		public static Color operator *(Color pA, float pB) { return new Color(pA.r * pB, pA.g * pB, pA.b * pB, pA.a * pB); }
		public static Color operator *(float pB, Color pA) { return new Color(pA.r * pB, pA.g * pB, pA.b * pB, pA.a * pB); }
		public static Color operator /(Color pA, float pB) { return new Color(pA.r / pB, pA.g / pB, pA.b / pB, pA.a / pB); }

		public static bool operator ==(Color pA, Color pB)
		{
			return (Vector4)pA == (Vector4)pB;
		}

		public static bool operator !=(Color pA, Color pB)
		{
			return !(pA == pB);
		}

		public static implicit operator Vector4(Color pColor)
		{
			return new Vector4(pColor.r, pColor.g, pColor.b, pColor.a);
		}

		public static implicit operator Color(Vector4 pValue)
		{
			return new Color(pValue.x, pValue.y, pValue.z, pValue.w);
		}

		public bool Equals(Color pOther)
		{
			return r.Equals(pOther.r) && g.Equals(pOther.g) && b.Equals(pOther.b) && a.Equals(pOther.a);
		}

		public override bool Equals(object pOther)
		{
			return pOther is Color && Equals((Color)pOther);
		}

		public override int GetHashCode()
		{
			return ((Vector4)this).GetHashCode();
		}

		public override string ToString()
		{
			return string.Format(System.Globalization.CultureInfo.InvariantCulture, "RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a);
		}
	}

	[Serializable]
	public struct Color32
	{
		public byte r;
		public byte g;
		public byte b;
		public byte a;

		public Color32(byte pR, byte pG, byte pB, byte pA)
		{
			r = pR;
			g = pG;
			b = pB;
			a = pA;
		}

		public static implicit operator Color32(Color pColor)
		{
			return new Color32(ToByte(pColor.r), ToByte(pColor.g), ToByte(pColor.b), ToByte(pColor.a));
		}

		static byte ToByte(float pValue)
		{
			return (byte)Mathf.Round(Mathf.Clamp01(pValue) * 255f);
		}

		public static implicit operator Color(Color32 pColor)
		{
			return new Color(pColor.r / 255f, pColor.g / 255f, pColor.b / 255f, pColor.a / 255f);
		}

		public override string ToString()
		{
			return string.Format("RGBA({0}, {1}, {2}, {3})", r, g, b, a);
		}
	}
}
