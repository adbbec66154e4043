// Stand-in for ScottGarland's BigInteger: the value is held by System.Numerics.BigInteger, which
// does the work; src writes it out with ToString.
namespace ScottGarland
{
	public struct BigInteger
	{
		private System.Numerics.BigInteger m_Value;

		public static implicit operator BigInteger(long pValue)
		{
			return new BigInteger { m_Value = pValue };
		}

		public override string ToString()
		{
			return m_Value.ToString();
		}
	}
}
