// Stand-in for the community HSBColor script: a colour as hue, saturation, brightness and alpha
// (each 0..1), converted from and to Color and blended through hue, computed for real.
using UnityEngine;

public struct HSBColor
{
	public float h;
	public float s;
	public float b;
	public float a;

	public HSBColor(float pH, float pS, float pB, float pA)
	{
		h = pH;
		s = pS;
		b = pB;
		a = pA;
	}

	public HSBColor(Color pColor)
	{
		float lMax = Mathf.Max(pColor.r, Mathf.Max(pColor.g, pColor.b));
		float lMin = Mathf.Min(pColor.r, Mathf.Min(pColor.g, pColor.b));
		float lRange = lMax - lMin;
		h = 0;
		if (lRange > 0)
		{
			if (lMax == pColor.r)
			{
				h = (pColor.g - pColor.b) / lRange;
			}
			else if (lMax == pColor.g)
			{
				h = 2 + (pColor.b - pColor.r) / lRange;
			}
			else
			{
				h = 4 + (pColor.r - pColor.g) / lRange;
			}
			h = Mathf.Repeat(h / 6, 1);
		}
		s = lMax > 0 ? lRange / lMax : 0;
		b = lMax;
		a = pColor.a;
	}

	public static Color ToColor(HSBColor pColor)
	{
		float lSector = Mathf.Repeat(pColor.h, 1) * 6;
		int lIndex = Mathf.Min((int)lSector, 5);
		float lFraction = lSector - lIndex;
		float lP = pColor.b * (1 - pColor.s);
		float lQ = pColor.b * (1 - pColor.s * lFraction);
		float lT = pColor.b * (1 - pColor.s * (1 - lFraction));
		switch (lIndex)
		{
			case 0: return new Color(pColor.b, lT, lP, pColor.a);
			case 1: return new Color(lQ, pColor.b, lP, pColor.a);
			case 2: return new Color(lP, pColor.b, lT, pColor.a);
			case 3: return new Color(lP, lQ, pColor.b, pColor.a);
			case 4: return new Color(lT, lP, pColor.b, pColor.a);
			default: return new Color(pColor.b, lP, lQ, pColor.a);
		}
	}

	/// <summary>
	/// Blends the hue the short way round; a grey or black end takes the other end's hue (and, when
	/// black, its saturation), so the blend does not pass through unrelated hues.
	/// </summary>
	public static HSBColor Lerp(HSBColor pFrom, HSBColor pTo, float pT)
	{
		if (pFrom.b == 0)
		{
			pFrom.h = pTo.h;
			pFrom.s = pTo.s;
		}
		else if (pTo.b == 0)
		{
			pTo.h = pFrom.h;
			pTo.s = pFrom.s;
		}
		if (pFrom.s == 0)
		{
			pFrom.h = pTo.h;
		}
		else if (pTo.s == 0)
		{
			pTo.h = pFrom.h;
		}
		float lHueStep = Mathf.Repeat(pTo.h - pFrom.h + 0.5f, 1) - 0.5f;
		return new HSBColor(Mathf.Repeat(pFrom.h + lHueStep * pT, 1), Mathf.Lerp(pFrom.s, pTo.s, pT), Mathf.Lerp(pFrom.b, pTo.b, pT), Mathf.Lerp(pFrom.a, pTo.a, pT));
	}
}
