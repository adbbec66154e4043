// Stand-in for the engine's ScriptableObject: a data object outside the scene; CreateInstance sends
// it Awake and OnEnable as the engine does.
using System;

namespace UnityEngine
{
	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject
		{
			return (T)CreateInstance(typeof(T));
		}

		public static ScriptableObject CreateInstance(Type pType)
		{
			ScriptableObject lObject = (ScriptableObject)Activator.CreateInstance(pType, true);
			Messages.Send(lObject, "Awake");
			Messages.Send(lObject, "OnEnable");
			return lObject;
		}
	}
}
