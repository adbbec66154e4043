using System;
using System.Collections.Generic;

/// <summary>
/// A dictionary that the inspector can show and save.
/// </summary>
[Serializable]
public class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>
{
}
