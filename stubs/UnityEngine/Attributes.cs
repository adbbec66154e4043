// Stand-in for the engine's inspector attributes. They carry their arguments; only SerializeField
// (Instantiate copies such fields) and RequireComponent (AddComponent adds the needed ones) act.
using System;

namespace UnityEngine
{
	public sealed class SerializeField : Attribute
	{
	}

	public sealed class HideInInspector : Attribute
	{
	}

	public sealed class ExecuteInEditMode : Attribute
	{
	}

	public abstract class PropertyAttribute : Attribute
	{
	}

	public class HeaderAttribute : PropertyAttribute
	{
		public readonly string header;

		public HeaderAttribute(string pHeader)
		{
			header = pHeader;
		}
	}

	public class TooltipAttribute : PropertyAttribute
	{
		public readonly string tooltip;

		public TooltipAttribute(string pTooltip)
		{
			tooltip = pTooltip;
		}
	}

	public sealed class RangeAttribute : PropertyAttribute
	{
		public readonly float min;
		public readonly float max;

		public RangeAttribute(float pMin, float pMax)
		{
			min = pMin;
			max = pMax;
		}
	}

	public sealed class MultilineAttribute : PropertyAttribute
	{
		public readonly int lines;

		public MultilineAttribute()
		{
			lines = 3;
		}

		public MultilineAttribute(int pLines)
		{
			lines = pLines;
		}
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		internal readonly Type m_Type0;
		internal readonly Type m_Type1;
		internal readonly Type m_Type2;

		public RequireComponent(Type pType)
		{
			m_Type0 = pType;
		}

		public RequireComponent(Type pType, Type pType2)
		{
			m_Type0 = pType;
			m_Type1 = pType2;
		}

		public RequireComponent(Type pType, Type pType2, Type pType3)
		{
			m_Type0 = pType;
			m_Type1 = pType2;
			m_Type2 = pType3;
		}
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class AddComponentMenu : Attribute
	{
		/// <summary>
		/// The menu name is ignored in this stub, unlike Unity, which keeps it as the component's
		/// place in the Add Component menu.
		/// </summary>
		public AddComponentMenu(string pMenuName)
		{
		}
	}

	[AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
	public sealed class ContextMenu : Attribute
	{
		public readonly string menuItem;

		public ContextMenu(string pItemName)
		{
			menuItem = pItemName;
		}
	}
}

namespace UnityEngine.Serialization
{
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
	public class FormerlySerializedAsAttribute : Attribute
	{
		public FormerlySerializedAsAttribute(string pOldName)
		{
			oldName = pOldName;
		}

		public string oldName { get; private set; }
	}
}
