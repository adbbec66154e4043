namespace BrivaRo.Random
{
	/// <summary>
	/// A source of random numbers that can be replayed from its seed.
	/// </summary>
	public interface IFFRandom
	{
		/// <summary>
		/// A number from 0 to int.MaxValue.
		/// </summary>
		int NextInt();
	}
}
