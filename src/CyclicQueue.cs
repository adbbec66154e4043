using System;

/// <summary>
/// A queue of fixed capacity kept in a ring buffer, so nothing is allocated once it is made. Index 0
/// is the front; items can also be taken from the back and moved within the queue.
/// </summary>
public class CyclicQueue<T>
{
	private T[] m_Items;
	private int m_Front;
	private int m_Count;

	public CyclicQueue(int pCapacity)
	{
		m_Items = new T[pCapacity];
	}

	public int count
	{
		get { return m_Count; }
	}

	public int capacity
	{
		get { return m_Items.Length; }
	}

	public T this[int pIndex]
	{
		get { return m_Items[Slot(pIndex)]; }
		set { m_Items[Slot(pIndex)] = value; }
	}

	/// <summary>
	/// Throws when the queue is full.
	/// </summary>
	public void PushBack(T pItem)
	{
		if (m_Count == m_Items.Length)
		{
			throw new InvalidOperationException("CyclicQueue is full");
		}
		m_Count++;
		this[m_Count - 1] = pItem;
	}

	public T PeekFront()
	{
		return this[0];
	}

	public T PeekBack()
	{
		return this[m_Count - 1];
	}

	public T PopFront()
	{
		T lItem = this[0];
		this[0] = default(T);
		m_Front = (m_Front + 1) % m_Items.Length;
		m_Count--;
		return lItem;
	}

	public T PopBack()
	{
		T lItem = this[m_Count - 1];
		this[m_Count - 1] = default(T);
		m_Count--;
		return lItem;
	}

	/// <summary>
	/// Takes the item at pFrom out and puts it in at pTo; the items between shift by one.
	/// </summary>
	public void Move(int pFrom, int pTo)
	{
		T lItem = this[pFrom];
		for (int i = pFrom; i < pTo; i++)
		{
			this[i] = this[i + 1];
		}
		for (int i = pFrom; i > pTo; i--)
		{
			this[i] = this[i - 1];
		}
		this[pTo] = lItem;
	}

	public void Clear()
	{
		Array.Clear(m_Items, 0, m_Items.Length);
		m_Front = 0;
		m_Count = 0;
	}

	private int Slot(int pIndex)
	{
		if (pIndex < 0 || pIndex >= m_Count)
		{
			throw new ArgumentOutOfRangeException("pIndex");
		}
		return (m_Front + pIndex) % m_Items.Length;
	}
}
