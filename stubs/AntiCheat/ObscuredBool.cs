// Stand-in for the Anti-Cheat Toolkit's ObscuredBool: a bool that converts to and from bool; it
// is held plainly (no encryption is needed here).
namespace CodeStage.AntiCheat.ObscuredTypes
{
	public struct ObscuredBool
	{
		private bool m_Value;

		public static implicit operator ObscuredBool(bool pValue)
		{
			return new ObscuredBool { m_Value = pValue };
		}

		public static implicit operator bool(ObscuredBool pValue)
		{
			return pValue.m_Value;
		}

		public override bool Equals(object pOther)
		{
			return pOther is ObscuredBool lOther && lOther.m_Value == m_Value;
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
