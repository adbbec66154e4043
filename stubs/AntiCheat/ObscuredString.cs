// Stand-in for the Anti-Cheat Toolkit's ObscuredString: a class holding a string, converted to
// and from string, equal by its text; it is held plainly (no encryption is needed here).
namespace CodeStage.AntiCheat.ObscuredTypes
{
	public sealed class ObscuredString
	{
		private readonly string m_Value;

		private ObscuredString(string pValue)
		{
			m_Value = pValue;
		}

		public static implicit operator ObscuredString(string pValue)
		{
			return pValue == null ? null : new ObscuredString(pValue);
		}

		public static implicit operator string(ObscuredString pValue)
		{
			return ReferenceEquals(pValue, null) ? null : pValue.m_Value;
		}

		public static bool operator ==(ObscuredString pA, ObscuredString pB)
		{
			return string.Equals((string)pA, (string)pB);
		}

		public static bool operator !=(ObscuredString pA, ObscuredString pB)
		{
			return !(pA == pB);
		}

		public override bool Equals(object pOther)
		{
			return pOther is ObscuredString lOther && lOther.m_Value == m_Value;
		}

		public override int GetHashCode()
		{
			return m_Value.GetHashCode();
		}

		public override string ToString()
		{
			return m_Value;
		}
	}
}
