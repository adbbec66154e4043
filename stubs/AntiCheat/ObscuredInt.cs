// Stand-in for the Anti-Cheat Toolkit's ObscuredInt: an int that converts to and from int; it is
// held plainly (no encryption is needed here).
namespace CodeStage.AntiCheat.ObscuredTypes
{
	public struct ObscuredInt
	{
		public static readonly ObscuredInt Zero = 0;

		private int m_Value;

		public static implicit operator ObscuredInt(int pValue)
		{
			return new ObscuredInt { m_Value = pValue };
		}

		public static implicit operator int(ObscuredInt pValue)
		{
			return pValue.m_Value;
		}

		public static ObscuredInt operator ++(ObscuredInt pValue)
		{
			return pValue.m_Value + 1;
		}

		public static ObscuredInt operator --(ObscuredInt pValue)
		{
			return pValue.m_Value - 1;
		}

		public override bool Equals(object pOther)
		{
			return pOther is ObscuredInt lOther && lOther.m_Value == m_Value;
		}

		public override int GetHashCode()
		{
			return m_Value.GetHashCode();
		}

		public override string ToString()
		{
			return m_Value.ToString();
		}
	}
}
