// Stand-in for the Anti-Cheat Toolkit's ObscuredFloat: a float that converts to and from float;
// it is held plainly (no encryption is needed here).
namespace CodeStage.AntiCheat.ObscuredTypes
{
	public struct ObscuredFloat
	{
		private float m_Value;

		public static implicit operator ObscuredFloat(float pValue)
		{
			return new ObscuredFloat { m_Value = pValue };
		}

		public static implicit operator float(ObscuredFloat pValue)
		{
			return pValue.m_Value;
		}

		public override bool Equals(object pOther)
		{
			return pOther is ObscuredFloat lOther && lOther.m_Value.Equals(m_Value);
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
