using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Draws the items in a random order without repeats; once all have been drawn the bag is
/// refilled. Putting an item in several times weights it.
/// </summary>
public class ShuffleBag<T>
{
	private T[] m_Items;
	private List<T> m_Bag = new List<T>();

	public ShuffleBag(T[] pItems)
	{
		m_Items = pItems;
	}

	public T Next()
	{
		if (m_Bag.Count == 0)
		{
			m_Bag.AddRange(m_Items);
		}
		int lIndex = Random.Range(0, m_Bag.Count);
		T lItem = m_Bag[lIndex];
		m_Bag.RemoveAt(lIndex);
		return lItem;
	}
}
