/*
 * Tallies a count per key in a dictionary that AssetCounts exposes. Add sums counts, while
 * MergeMaximumValues keeps the larger count for each key: {A:2} merged with {A:5, B:1} gives {A:5,
 * B:1}.
 */
using System.Collections.Generic;
using UnityEngine;

public class RequirementDictionary<T>
{
    protected Dictionary<T, int> m_AssetCounts;

    public RequirementDictionary(int pInitialCapacity)
    {
        m_AssetCounts = new Dictionary<T, int>(pInitialCapacity);
    }

    public Dictionary<T, int> AssetCounts
    {
        get { return m_AssetCounts; }
    }

    public virtual void Add(T pKey)
    {
        Add(pKey, 1);
    }

    public virtual void Add(T pKey, int pCount)
    {
        if (m_AssetCounts.TryGetValue(pKey, out int count))
        {
            m_AssetCounts[pKey] = count + pCount;
        }
        else
        {
            // For a missing key, TryGetValue leaves count at 0, so the stored value is just
            // pCount.
            m_AssetCounts.Add(pKey, count + pCount);
        }
    }

    public void MergeMaximumValues(RequirementDictionary<T> pOther)
    {
        var enumerator = pOther.m_AssetCounts.GetEnumerator();

        while (enumerator.MoveNext())
        {
            if (m_AssetCounts.TryGetValue(enumerator.Current.Key, out var count))
            {
                m_AssetCounts[enumerator.Current.Key] = Mathf.Max(count, enumerator.Current.Value);
            }
            else
            {
                // Goes through the virtual Add, so any subclass override also runs for keys new to
                // this dictionary.
                Add(enumerator.Current.Key, enumerator.Current.Value);
            }
        }
    }

    public virtual void Clear()
    {
        m_AssetCounts.Clear();
    }
}
