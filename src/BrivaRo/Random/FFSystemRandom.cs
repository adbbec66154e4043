namespace BrivaRo.Random
{
	/// <summary>
	/// Hands on to a System.Random.
	/// </summary>
	public class FFSystemRandom : IFFRandom
	{
		private System.Random m_Random;

		public FFSystemRandom(System.Random pRandom)
		{
			m_Random = pRandom;
		}

		public int NextInt()
		{
			return m_Random.Next();
		}
	}
}
