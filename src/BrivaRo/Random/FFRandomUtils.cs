using System.Collections.Generic;

namespace BrivaRo.Random
{
	public static class FFRandomUtils
	{
		/// <summary>
		/// Shuffles the list in place; the same generator state gives the same order.
		/// </summary>
		public static void Shuffle<T>(IFFRandom pRandom, IList<T> pList)
		{
			for (int i = pList.Count - 1; i > 0; i--)
			{
				int j = pRandom.NextInt() % (i + 1);
				T lItem = pList[i];
				pList[i] = pList[j];
				pList[j] = lItem;
			}
		}
	}
}
