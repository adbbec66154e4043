/*
 * Splits the string on dots into integer parts and compares two versions part by part through the
 * > and < operators.
 */
using System;

/// <summary>
/// A dotted version such as "1.0.34", compared part by part as numbers; a missing part counts as 0.
/// </summary>
public class VersionNumber
{
	private int[] m_Parts;

	public VersionNumber(string pVersion)
	{
		string[] lParts = pVersion.Split('.');
		m_Parts = new int[lParts.Length];
		for (int i = 0; i < lParts.Length; i++)
		{
			// A part that fails to parse becomes 0, so "1.2b" reads as 1.0.
			int.TryParse(lParts[i], out m_Parts[i]);
		}
	}

	private static int Compare(VersionNumber pA, VersionNumber pB)
	{
		int lCount = Math.Max(pA.m_Parts.Length, pB.m_Parts.Length);
		for (int i = 0; i < lCount; i++)
		{
			// Missing parts count as 0, so "1.2" and "1.2.0" are equal and neither operator
			// returns true.
			int lA = i < pA.m_Parts.Length ? pA.m_Parts[i] : 0;
			int lB = i < pB.m_Parts.Length ? pB.m_Parts[i] : 0;
			if (lA != lB)
			{
				return lA.CompareTo(lB);
			}
		}
		return 0;
	}

	public static bool operator >(VersionNumber pA, VersionNumber pB)
	{
		return Compare(pA, pB) > 0;
	}

	public static bool operator <(VersionNumber pA, VersionNumber pB)
	{
		return Compare(pA, pB) < 0;
	}

	public override string ToString()
	{
		return string.Join(".", m_Parts);
	}
}
