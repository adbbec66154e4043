// Stand-in for NGUI's PropertyReference: names a field or property of a component and reads its
// current value.
using System;
using System.Reflection;
using UnityEngine;

[Serializable]
public class PropertyReference
{
	[SerializeField]
	private Component m_Target;
	[SerializeField]
	private string m_Name;

	public PropertyReference()
	{
	}

	public PropertyReference(Component pTarget, string pName)
	{
		m_Target = pTarget;
		m_Name = pName;
	}

	public bool isValid
	{
		get { return m_Target != null && !string.IsNullOrEmpty(m_Name); }
	}

	/// <summary>
	/// The member's value now; null when the reference is not valid or names nothing.
	/// </summary>
	public object Get()
	{
		if (!isValid)
		{
			return null;
		}
		const BindingFlags kFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
		for (Type lType = m_Target.GetType(); lType != null; lType = lType.BaseType)
		{
			PropertyInfo lProperty = lType.GetProperty(m_Name, kFlags | BindingFlags.DeclaredOnly);
			if (lProperty != null)
			{
				return lProperty.GetValue(m_Target, null);
			}
			FieldInfo lField = lType.GetField(m_Name, kFlags | BindingFlags.DeclaredOnly);
			if (lField != null)
			{
				return lField.GetValue(m_Target);
			}
		}
		return null;
	}
}
