using System;
using System.Collections.Generic;
using UnityEngine;

namespace ResourceMan
{
	/// <summary>
	/// A theme context: the list of themes an asset may come from. Lookups search it from the last
	/// theme to the first, so a later theme overrides an earlier one. Two contexts with the same
	/// themes in the same order are equal.
	/// </summary>
	[Serializable]
	public class Context
	{
		/// <summary>
		/// A context with no themes.
		/// </summary>
		public static readonly Context Invalid = new Context();

		[SerializeField] private List<string> m_Themes = new List<string>();

		public Context(params string[] pThemes)
		{
			m_Themes.AddRange(pThemes);
		}

		public int count
		{
			get { return m_Themes.Count; }
		}

		public string this[int pIndex]
		{
			get { return m_Themes[pIndex]; }
		}

		public static bool IsNullOrEmpty(Context pContext)
		{
			return pContext == null || pContext.count == 0;
		}

		public override bool Equals(object pOther)
		{
			Context lOther = pOther as Context;
			if (lOther == null || lOther.count != count)
			{
				return false;
			}
			for (int i = 0; i < count; i++)
			{
				if (lOther[i] != this[i])
				{
					return false;
				}
			}
			return true;
		}

		public override int GetHashCode()
		{
			int lHash = 17;
			for (int i = 0; i < count; i++)
			{
				lHash = lHash * 31 + (this[i] == null ? 0 : this[i].GetHashCode());
			}
			return lHash;
		}

		/// <summary>
		/// The themes joined with '/', e.g. "Core/Day".
		/// </summary>
		public override string ToString()
		{
			return string.Join("/", m_Themes);
		}
	}
}
