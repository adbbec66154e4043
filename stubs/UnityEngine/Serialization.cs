// Stand-in for the engine's JsonUtility and ISerializationCallbackReceiver: JSON of the fields the
// engine serializes (public or [SerializeField]; numbers, text, enums, arrays, lists, [Serializable]
// classes and structs); object references are not written.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace UnityEngine
{
	public interface ISerializationCallbackReceiver
	{
		void OnBeforeSerialize();

		void OnAfterDeserialize();
	}

	public static class JsonUtility
	{
		public static string ToJson(object pObject, bool pPrettyPrint = false)
		{
			if (pObject == null)
			{
				return "";
			}
			// Only the object passed in gets OnBeforeSerialize (and, below, OnAfterDeserialize),
			// whereas Unity also calls these on nested serializable objects that implement the
			// interface.
			if (pObject is ISerializationCallbackReceiver)
			{
				((ISerializationCallbackReceiver)pObject).OnBeforeSerialize();
			}
			return WriteObject(pObject).ToJsonString(new JsonSerializerOptions { WriteIndented = pPrettyPrint });
		}

		public static void FromJsonOverwrite(string pJson, object pObjectToOverwrite)
		{
			JsonObject lNode = JsonNode.Parse(pJson) as JsonObject;
			if (lNode != null)
			{
				ReadObject(lNode, pObjectToOverwrite);
			}
			if (pObjectToOverwrite is ISerializationCallbackReceiver)
			{
				((ISerializationCallbackReceiver)pObjectToOverwrite).OnAfterDeserialize();
			}
		}

		static IEnumerable<FieldInfo> Fields(Type pType)
		{
			List<Type> lLevels = new List<Type>();
			for (Type lType = pType; lType != null && lType != typeof(object) && lType != typeof(MonoBehaviour) && lType != typeof(Behaviour) && lType != typeof(Component) && lType != typeof(Object) && lType != typeof(ValueType); lType = lType.BaseType)
			{
				lLevels.Insert(0, lType);
			}
			foreach (Type lType in lLevels)
			{
				foreach (FieldInfo lField in lType.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!lField.IsInitOnly && !lField.IsDefined(typeof(NonSerializedAttribute), false) && (lField.IsPublic || lField.IsDefined(typeof(SerializeField), true)) && !typeof(Object).IsAssignableFrom(lField.FieldType))
					{
						yield return lField;
					}
				}
			}
		}

		static JsonObject WriteObject(object pObject)
		{
			JsonObject lNode = new JsonObject();
			foreach (FieldInfo lField in Fields(pObject.GetType()))
			{
				lNode[lField.Name] = Write(lField.GetValue(pObject), lField.FieldType);
			}
			return lNode;
		}

		static JsonNode Write(object pValue, Type pType)
		{
			if (pValue == null)
			{
				// A null array, list or class field is written as JSON null in this stub, whereas
				// Unity never writes null for these and writes an empty array or a default object
				// instead.
				return pType == typeof(string) ? JsonValue.Create("") : null;
			}
			if (pValue is string)
			{
				return JsonValue.Create((string)pValue);
			}
			if (pValue is bool)
			{
				return JsonValue.Create((bool)pValue);
			}
			if (pType.IsEnum)
			{
				return JsonValue.Create(Convert.ToInt64(pValue, CultureInfo.InvariantCulture));
			}
			if (pType.IsPrimitive || pValue is decimal)
			{
				return JsonNode.Parse(Convert.ToString(pValue, CultureInfo.InvariantCulture).Replace("E+", "e+"));
			}
			if (pValue is IList)
			{
				Type lElement = pType.IsArray ? pType.GetElementType() : pType.GetGenericArguments()[0];
				JsonArray lArray = new JsonArray();
				foreach (object lItem in (IList)pValue)
				{
					lArray.Add(Write(lItem, lElement));
				}
				return lArray;
			}
			return WriteObject(pValue);
		}

		static void ReadObject(JsonObject pNode, object pTarget)
		{
			foreach (FieldInfo lField in Fields(pTarget.GetType()))
			{
				JsonNode lValue;
				if (pNode.TryGetPropertyValue(lField.Name, out lValue))
				{
					lField.SetValue(pTarget, Read(lValue, lField.FieldType, lField.GetValue(pTarget)));
				}
			}
		}

		static object Read(JsonNode pNode, Type pType, object pExisting)
		{
			if (pNode == null)
			{
				return pType.IsValueType ? Activator.CreateInstance(pType) : null;
			}
			if (pType == typeof(string))
			{
				return pNode.GetValue<string>();
			}
			if (pType == typeof(bool))
			{
				return pNode.GetValue<bool>();
			}
			if (pType.IsEnum)
			{
				return Enum.ToObject(pType, pNode.GetValue<long>());
			}
			if (pType.IsPrimitive)
			{
				return Convert.ChangeType(pNode.GetValue<double>(), pType, CultureInfo.InvariantCulture);
			}
			if (pType.IsArray || (pType.IsGenericType && pType.GetGenericTypeDefinition() == typeof(List<>)))
			{
				Type lElement = pType.IsArray ? pType.GetElementType() : pType.GetGenericArguments()[0];
				JsonArray lArray = pNode.AsArray();
				IList lList = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(lElement));
				foreach (JsonNode lItem in lArray)
				{
					lList.Add(Read(lItem, lElement, null));
				}
				if (!pType.IsArray)
				{
					return lList;
				}
				Array lResult = Array.CreateInstance(lElement, lList.Count);
				lList.CopyTo(lResult, 0);
				return lResult;
			}
			object lTarget = pExisting ?? (pType.IsValueType ? Activator.CreateInstance(pType) : Activator.CreateInstance(pType, true));
			ReadObject(pNode.AsObject(), lTarget);
			return lTarget;
		}
	}
}
