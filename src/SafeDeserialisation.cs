using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Reads deserialised JSON (objects as Dictionary&lt;string, object&gt;, arrays as List&lt;object&gt;)
/// without throwing on a missing key or a value of another type.
/// </summary>
public static class SafeDeserialisation
{
	/// <summary>
	/// The value under pKey when it is a T, else pDefault.
	/// </summary>
	public static T GetValueOrDefault<T>(this Dictionary<string, object> pDictionary, string pKey, T pDefault = default(T))
	{
		object lValue;
		if (pDictionary.TryGetValue(pKey, out lValue) && lValue is T)
		{
			return (T)lValue;
		}
		return pDefault;
	}

	/// <summary>
	/// True, with the value, when the value under pKey is a T.
	/// </summary>
	public static bool TryGetValue<T>(this Dictionary<string, object> pDictionary, string pKey, out T pValue)
	{
		object lValue;
		if (pDictionary.TryGetValue(pKey, out lValue) && lValue is T)
		{
			pValue = (T)lValue;
			return true;
		}
		pValue = default(T);
		return false;
	}

	/// <summary>
	/// The items that are a T; a null list gives an empty array.
	/// </summary>
	public static T[] SafelyToArray<T>(this List<object> pList)
	{
		if (pList == null)
		{
			return new T[0];
		}
		return pList.OfType<T>().ToArray();
	}
}
