namespace BrivaRo.Random
{
	/// <summary>
	/// Xorshift generator with 128 bits of state, so a seed always gives the same sequence on every
	/// device. The state words must not all be zero.
	/// </summary>
	public class FFRandom128 : IFFRandom
	{
		private uint m_X = 123456789;
		private uint m_Y = 362436069;
		private uint m_Z = 521288629;
		private uint m_W = 88675123;

		public void ReSeed(int[] pSeed)
		{
			m_X = (uint)pSeed[0];
			m_Y = (uint)pSeed[1];
			m_Z = (uint)pSeed[2];
			m_W = (uint)pSeed[3];
		}

		public int NextInt()
		{
			uint lT = m_X ^ (m_X << 11);
			m_X = m_Y;
			m_Y = m_Z;
			m_Z = m_W;
			m_W = m_W ^ (m_W >> 19) ^ lT ^ (lT >> 8);
			return (int)(m_W & 0x7FFFFFFF);
		}
	}
}
