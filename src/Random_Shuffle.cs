using System.Collections.Generic;
using UnityEngine;

public static class Random_Shuffle
{
	/// <summary>
	/// Shuffles the list or array in place with the engine's random numbers.
	/// </summary>
	public static void Shuffle<T>(IList<T> pList)
	{
		for (int i = pList.Count - 1; i > 0; i--)
		{
			int j = Random.Range(0, i + 1);
			T lItem = pList[i];
			pList[i] = pList[j];
			pList[j] = lItem;
		}
	}
}
