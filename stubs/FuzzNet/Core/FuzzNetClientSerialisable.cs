// Stand-in for the game server client library's serialisation: messages and data objects are
// written to JSON (through MiniJSON) from their public fields, and read back from the parsed
// dictionary. Each message object carries its class name under "$type", so arrays of a base type
// come back as the classes that were written.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using MiniJSON;

namespace FuzzNetClient
{
	public interface FuzzNetSerialisable
	{
		string Serialise();

		void Deserialise(Dictionary<string, object> pData);
	}

	public abstract class FuzzNetClientSerialisable : FuzzNetSerialisable
	{
		public virtual string Serialise()
		{
			return Json.Serialize(FuzzNetClientTools.ToJsonObject(this));
		}

		public virtual void Deserialise(Dictionary<string, object> pData)
		{
			FuzzNetClientTools.Fill(this, pData);
		}
	}

	public static class FuzzNetClientTools
	{
		public const string TYPE_KEY = "$type";

		/// <summary>
		/// A value type without public fields (e.g. an anti-cheat number in an object slot) is
		/// written as its class (full name) and its plain value.
		/// </summary>
		public const string VALUE_KEY = "$value";

		private static Dictionary<string, Type> m_TypesByName;

		/// <summary>
		/// Creates the object that a parsed dictionary describes, of the class named by its "$type".
		/// </summary>
		public static object ConvertObject(Dictionary<string, object> pData)
		{
			return FromJsonObject(typeof(object), pData);
		}

		/// <summary>
		/// A copy of the object made by writing it out and reading it back, as the wire does.
		/// </summary>
		public static T Copy<T>(T pObject)
		{
			return (T)FromJsonObject(typeof(T), ToJsonObject(pObject));
		}

		public static object ToJsonObject(object pValue)
		{
			if (pValue == null || pValue is string || pValue is bool)
			{
				return pValue;
			}
			Type lType = pValue.GetType();
			if (lType.IsEnum)
			{
				return pValue.ToString();
			}
			if (pValue is float || pValue is double || pValue is decimal)
			{
				return double.Parse(((IFormattable)pValue).ToString("R", CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
			}
			if (lType.IsPrimitive)
			{
				return Convert.ToInt64(pValue, CultureInfo.InvariantCulture);
			}
			if (pValue is IDictionary)
			{
				Dictionary<string, object> lOut = new Dictionary<string, object>();
				foreach (DictionaryEntry lEntry in (IDictionary)pValue)
				{
					lOut[Convert.ToString(lEntry.Key, CultureInfo.InvariantCulture)] = ToJsonObject(lEntry.Value);
				}
				return lOut;
			}
			if (pValue is IEnumerable)
			{
				List<object> lOut = new List<object>();
				foreach (object lItem in (IEnumerable)pValue)
				{
					lOut.Add(ToJsonObject(lItem));
				}
				return lOut;
			}
			MethodInfo lToPlain = lType.IsValueType && lType.GetFields(BindingFlags.Public | BindingFlags.Instance).Length == 0 ? Conversion(lType, lType, null) : null;
			if (lToPlain != null)
			{
				Dictionary<string, object> lTyped = new Dictionary<string, object>();
				lTyped[TYPE_KEY] = lType.FullName;
				lTyped[VALUE_KEY] = ToJsonObject(lToPlain.Invoke(null, new object[] { pValue }));
				return lTyped;
			}
			Dictionary<string, object> lFields = new Dictionary<string, object>();
			if (pValue is FuzzNetSerialisable)
			{
				lFields[TYPE_KEY] = lType.Name;
			}
			foreach (FieldInfo lField in SerialisedFields(lType))
			{
				lFields[lField.Name] = ToJsonObject(lField.GetValue(pValue));
			}
			return lFields;
		}

		/// <summary>
		/// Sets the object's members from the parsed dictionary; members it does not name keep
		/// their values.
		/// </summary>
		public static void Fill(object pTarget, Dictionary<string, object> pData)
		{
			foreach (FieldInfo lField in SerialisedFields(pTarget.GetType()))
			{
				object lValue;
				if (pData.TryGetValue(lField.Name, out lValue))
				{
					lField.SetValue(pTarget, FromJsonObject(lField.FieldType, lValue));
				}
			}
		}

		public static object FromJsonObject(Type pType, object pValue)
		{
			Type lNullable = Nullable.GetUnderlyingType(pType);
			if (lNullable != null)
			{
				return pValue == null ? null : FromJsonObject(lNullable, pValue);
			}
			if (pValue == null)
			{
				return pType.IsValueType ? Activator.CreateInstance(pType) : null;
			}
			if (pType.IsEnum)
			{
				return pValue is string ? Enum.Parse(pType, (string)pValue) : Enum.ToObject(pType, Convert.ToInt64(pValue, CultureInfo.InvariantCulture));
			}
			if (pType == typeof(string))
			{
				return Convert.ToString(pValue, CultureInfo.InvariantCulture);
			}
			if (pType.IsPrimitive || pType == typeof(decimal))
			{
				return Convert.ChangeType(pValue, pType, CultureInfo.InvariantCulture);
			}
			if (pType.IsArray)
			{
				IList lItems = (IList)pValue;
				Array lArray = Array.CreateInstance(pType.GetElementType(), lItems.Count);
				for (int i = 0; i < lItems.Count; i++)
				{
					lArray.SetValue(FromJsonObject(pType.GetElementType(), lItems[i]), i);
				}
				return lArray;
			}
			if (pType.IsGenericType && pType.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList lList = (IList)Activator.CreateInstance(pType);
				foreach (object lItem in (IList)pValue)
				{
					lList.Add(FromJsonObject(pType.GetGenericArguments()[0], lItem));
				}
				return lList;
			}
			Type lValueType = DictionaryValueType(pType);
			if (lValueType != null)
			{
				IDictionary lDictionary = (IDictionary)Activator.CreateInstance(pType);
				foreach (KeyValuePair<string, object> lEntry in (Dictionary<string, object>)pValue)
				{
					lDictionary[lEntry.Key] = FromJsonObject(lValueType, lEntry.Value);
				}
				return lDictionary;
			}
			Dictionary<string, object> lData = pValue as Dictionary<string, object>;
			if (lData == null || !lData.ContainsKey(TYPE_KEY) && (pType == typeof(object) || pType.IsInterface))
			{
				// Plain JSON values (numbers, lists, dictionaries without a class) stay as parsed.
				return CopyPlain(pValue);
			}
			Type lType = pType;
			object lName;
			object lPlain;
			if (lData.TryGetValue(VALUE_KEY, out lPlain))
			{
				return FromPlainValue((string)lData[TYPE_KEY], lPlain);
			}
			if (lData.TryGetValue(TYPE_KEY, out lName))
			{
				lType = FindType((string)lName) ?? pType;
			}
			object lObject = Activator.CreateInstance(lType, true);
			if (lObject is FuzzNetSerialisable)
			{
				((FuzzNetSerialisable)lObject).Deserialise(lData);
			}
			else
			{
				Fill(lObject, lData);
			}
			return lObject;
		}

		private static object CopyPlain(object pValue)
		{
			if (pValue is Dictionary<string, object>)
			{
				Dictionary<string, object> lOut = new Dictionary<string, object>();
				foreach (KeyValuePair<string, object> lEntry in (Dictionary<string, object>)pValue)
				{
					lOut[lEntry.Key] = FromJsonObject(typeof(object), lEntry.Value);
				}
				return lOut;
			}
			if (pValue is List<object>)
			{
				List<object> lOut = new List<object>();
				foreach (object lItem in (List<object>)pValue)
				{
					lOut.Add(FromJsonObject(typeof(object), lItem));
				}
				return lOut;
			}
			return pValue;
		}

		/// <summary>
		/// The value type pFullName made from its plain value.
		/// </summary>
		private static object FromPlainValue(string pFullName, object pPlain)
		{
			foreach (Type lType in LoadedTypes())
			{
				if (lType.FullName == pFullName)
				{
					MethodInfo lFromPlain = Conversion(lType, null, lType);
					return lFromPlain.Invoke(null, new object[] { FromJsonObject(lFromPlain.GetParameters()[0].ParameterType, pPlain) });
				}
			}
			return pPlain;
		}

		/// <summary>
		/// A conversion operator of pType between a plain type (number, bool, string) and pFrom or pTo.
		/// </summary>
		private static MethodInfo Conversion(Type pType, Type pFrom, Type pTo)
		{
			foreach (MethodInfo lMethod in pType.GetMethods(BindingFlags.Public | BindingFlags.Static))
			{
				if (lMethod.Name != "op_Implicit" && lMethod.Name != "op_Explicit")
				{
					continue;
				}
				Type lParameter = lMethod.GetParameters()[0].ParameterType;
				Type lPlain = pFrom != null ? lMethod.ReturnType : lParameter;
				if ((pFrom == null || lParameter == pFrom) && (pTo == null || lMethod.ReturnType == pTo) && (lPlain.IsPrimitive || lPlain == typeof(string)))
				{
					return lMethod;
				}
			}
			return null;
		}

		/// <summary>
		/// The value type of a Dictionary&lt;string, T&gt; class (or one derived from it), else null.
		/// </summary>
		private static Type DictionaryValueType(Type pType)
		{
			for (Type lType = pType; lType != null && !pType.IsInterface; lType = lType.BaseType)
			{
				if (lType.IsGenericType && lType.GetGenericTypeDefinition() == typeof(Dictionary<,>))
				{
					return lType.GetGenericArguments()[1];
				}
			}
			return null;
		}

		/// <summary>
		/// The message class of that name (the program's assemblies are looked through again when a
		/// name is new, as an assembly may have loaded since).
		/// </summary>
		private static Type FindType(string pName)
		{
			Type lFound;
			if (m_TypesByName == null || !m_TypesByName.TryGetValue(pName, out lFound))
			{
				Dictionary<string, Type> lTypes = new Dictionary<string, Type>();
				foreach (Type lType in LoadedTypes())
				{
					if (typeof(FuzzNetSerialisable).IsAssignableFrom(lType) && !lTypes.ContainsKey(lType.Name))
					{
						lTypes[lType.Name] = lType;
					}
				}
				m_TypesByName = lTypes;
				m_TypesByName.TryGetValue(pName, out lFound);
			}
			return lFound;
		}

		/// <summary>
		/// Every class of the program (the library finds message classes and plug-ins by name).
		/// </summary>
		internal static IEnumerable<Type> LoadedTypes()
		{
			foreach (Assembly lAssembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type[] lTypes;
				try
				{
					lTypes = lAssembly.GetTypes();
				}
				catch (ReflectionTypeLoadException e)
				{
					lTypes = Array.FindAll(e.Types, t => t != null);
				}
				foreach (Type lType in lTypes)
				{
					yield return lType;
				}
			}
		}

		private static IEnumerable<FieldInfo> SerialisedFields(Type pType)
		{
			foreach (FieldInfo lField in pType.GetFields(BindingFlags.Public | BindingFlags.Instance))
			{
				if (!lField.IsDefined(typeof(NonSerializedAttribute), false) && !lField.IsInitOnly && !typeof(Delegate).IsAssignableFrom(lField.FieldType) && lField.DeclaringType != typeof(FuzzNetRequest))
				{
					yield return lField;
				}
			}
		}
	}
}
