// Stand-in for UnityEngine.Input: the keys that the host or a test presses and releases.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		static readonly HashSet<KeyCode> s_Held = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> s_Up = new HashSet<KeyCode>();

		public static bool GetKeyUp(KeyCode pKey)
		{
			return s_Up.Contains(pKey);
		}

		/// <summary>Stand-in control: presses (true) or releases (false) a key; GetKeyUp reports a release during the next frame.</summary>
		public static void SetKey(KeyCode pKey, bool pPressed)
		{
			if (pPressed)
			{
				s_Held.Add(pKey);
			}
			else if (s_Held.Remove(pKey))
			{
				s_Up.Add(pKey);
			}
		}

		internal static void EndFrame()
		{
			s_Up.Clear();
		}

		internal static void Reset()
		{
			s_Held.Clear();
			EndFrame();
		}
	}
}
