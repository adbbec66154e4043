// Part of the engine stand-in: copies a GameObject tree for Object.Instantiate, with the values of
// the fields the engine would serialize; references inside the tree point at the copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class ObjectCloner
	{
		static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();
		static readonly Assembly s_EngineAssembly = typeof(Object).Assembly;

		public static GameObject CloneTree(GameObject pSource, Dictionary<object, object> pMap)
		{
			GameObject lClone = CreateShells(pSource, null, pMap);
			foreach (KeyValuePair<object, object> lPair in new List<KeyValuePair<object, object>>(pMap))
			{
				Component lComponent = lPair.Key as Component;
				if ((object)lComponent != null && !(lComponent is Transform))
				{
					if (lComponent is ISerializationCallbackReceiver)
					{
						((ISerializationCallbackReceiver)lComponent).OnBeforeSerialize();
					}
					CopyFields(lComponent, lPair.Value, pMap);
					if (lPair.Value is ISerializationCallbackReceiver)
					{
						((ISerializationCallbackReceiver)lPair.Value).OnAfterDeserialize();
					}
				}
			}
			return lClone;
		}

		static GameObject CreateShells(GameObject pSource, Transform pParent, Dictionary<object, object> pMap)
		{
			GameObject lClone = new GameObject(pSource.name, false);
			lClone.m_Active = pSource.m_Active;
			lClone.tag = pSource.tag;
			lClone.layer = pSource.layer;
			pMap[pSource] = lClone;
			Transform lTransform = lClone.transform;
			pMap[pSource.transform] = lTransform;
			lTransform.localPosition = pSource.transform.localPosition;
			lTransform.localRotation = pSource.transform.localRotation;
			lTransform.localScale = pSource.transform.localScale;
			if ((object)pParent != null)
			{
				lTransform.SetParent(pParent, false);
			}
			foreach (Component lComponent in pSource.m_Components)
			{
				if (lComponent is Transform)
				{
					continue;
				}
				Component lCopy = (Component)Activator.CreateInstance(lComponent.GetType(), true);
				if (lComponent is Behaviour)
				{
					((Behaviour)lCopy).m_Enabled = ((Behaviour)lComponent).m_Enabled;
				}
				lClone.Attach(lCopy);
				pMap[lComponent] = lCopy;
			}
			for (int i = 0; i < pSource.transform.childCount; i++)
			{
				CreateShells(pSource.transform.GetChild(i).gameObject, lTransform, pMap);
			}
			return lClone;
		}

		static void CopyFields(object pSource, object pTarget, Dictionary<object, object> pMap)
		{
			foreach (FieldInfo lField in GetFields(pSource.GetType()))
			{
				lField.SetValue(pTarget, Copy(lField.GetValue(pSource), pMap));
			}
		}

		static FieldInfo[] GetFields(Type pType)
		{
			FieldInfo[] lFields;
			if (s_Fields.TryGetValue(pType, out lFields))
			{
				return lFields;
			}
			List<FieldInfo> lList = new List<FieldInfo>();
			for (Type lType = pType; lType != null && lType != typeof(MonoBehaviour) && lType != typeof(Behaviour) && lType != typeof(Component) && lType != typeof(Object) && lType != typeof(object); lType = lType.BaseType)
			{
				bool lEngineType = lType.Assembly == s_EngineAssembly;
				foreach (FieldInfo lField in lType.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (lField.IsInitOnly || lField.IsDefined(typeof(NonSerializedAttribute), false))
					{
						continue;
					}
					if (lEngineType || ((lField.IsPublic || lField.IsDefined(typeof(SerializeField), true)) && IsSerializable(lField.FieldType)))
					{
						lList.Add(lField);
					}
				}
			}
			lFields = lList.ToArray();
			s_Fields[pType] = lFields;
			return lFields;
		}

		static bool IsSerializable(Type pType)
		{
			// Element types are checked again, so jagged arrays and lists of lists count as
			// serializable and are copied. Unity does not serialize nested containers.
			if (pType.IsArray)
			{
				return IsSerializable(pType.GetElementType());
			}
			if (pType.IsGenericType && pType.GetGenericTypeDefinition() == typeof(List<>))
			{
				return IsSerializable(pType.GetGenericArguments()[0]);
			}
			return pType.IsValueType || pType == typeof(string) || typeof(Object).IsAssignableFrom(pType) || (pType.IsClass && pType.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(pType) && !typeof(IDictionary).IsAssignableFrom(pType));
		}

		static object Copy(object pValue, Dictionary<object, object> pMap)
		{
			// A null field of a [Serializable] class type stays null in the copy. Unity's
			// serializer fills such a field with a new instance.
			if (pValue == null || pValue is string || pValue.GetType().IsValueType)
			{
				return pValue;
			}
			object lMapped;
			// The map keeps shared and cyclic references shared in the copy. Unity serializes
			// plain class instances by value, so two fields sharing one instance end up with two
			// separate copies.
			if (pMap.TryGetValue(pValue, out lMapped))
			{
				return lMapped;
			}
			if (pValue is Object || pValue is Delegate)
			{
				return pValue;
			}
			// The copy takes the value's runtime type. Without [SerializeReference], Unity
			// serializes by the field's declared type, so a derived instance in a base-class field
			// comes back as the base class.
			Type lType = pValue.GetType();
			if (lType.IsArray)
			{
				Array lSource = (Array)pValue;
				Array lArray = Array.CreateInstance(lType.GetElementType(), lSource.Length);
				pMap[pValue] = lArray;
				for (int i = 0; i < lSource.Length; i++)
				{
					lArray.SetValue(Copy(lSource.GetValue(i), pMap), i);
				}
				return lArray;
			}
			if (lType.IsGenericType && lType.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList lList = (IList)Activator.CreateInstance(lType);
				pMap[pValue] = lList;
				foreach (object lItem in (IList)pValue)
				{
					lList.Add(Copy(lItem, pMap));
				}
				return lList;
			}
			if (lType.IsDefined(typeof(SerializableAttribute), false) && !(pValue is IDictionary))
			{
				object lCopy = lType.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null ? Activator.CreateInstance(lType, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(lType);
				pMap[pValue] = lCopy;
				CopyFields(pValue, lCopy, pMap);
				return lCopy;
			}
			return pValue;
		}
	}
}
