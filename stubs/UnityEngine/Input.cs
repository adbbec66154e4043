// Stand-in for UnityEngine.Input: the keys, touches and mouse that the host or a test sets. A key or
// mouse button pressed or released is "down" or "up" during the next frame only.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase
	{
		Began = 0,
		Moved = 1,
		Stationary = 2,
		Ended = 3,
		Canceled = 4
	}

	public struct Touch
	{
		public Vector2 position { get; set; }

		public TouchPhase phase { get; set; }
	}

	public static class Input
	{
		static readonly HashSet<KeyCode> s_Held = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> s_Down = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> s_Up = new HashSet<KeyCode>();
		static Touch[] s_Touches = new Touch[0];
		static bool s_MouseHeld;
		static bool s_MouseDown;
		static bool s_MouseUp;

		public static Vector3 mousePosition { get; private set; }

		public static int touchCount
		{
			get { return s_Touches.Length; }
		}

		public static Touch GetTouch(int pIndex)
		{
			return s_Touches[pIndex];
		}

		public static bool GetKeyDown(KeyCode pKey)
		{
			return s_Down.Contains(pKey);
		}

		public static bool GetKeyUp(KeyCode pKey)
		{
			return s_Up.Contains(pKey);
		}

		public static bool GetMouseButton(int pButton)
		{
			return pButton == 0 && s_MouseHeld;
		}

		public static bool GetMouseButtonDown(int pButton)
		{
			return pButton == 0 && s_MouseDown;
		}

		public static bool GetMouseButtonUp(int pButton)
		{
			return pButton == 0 && s_MouseUp;
		}

		/// <summary>Stand-in control: presses (true) or releases (false) a key.</summary>
		public static void SetKey(KeyCode pKey, bool pPressed)
		{
			if (pPressed)
			{
				if (s_Held.Add(pKey))
				{
					s_Down.Add(pKey);
				}
			}
			else if (s_Held.Remove(pKey))
			{
				s_Up.Add(pKey);
			}
		}

		/// <summary>Stand-in control: the touches of the coming frames (none when empty), kept until set again.</summary>
		public static void SetTouches(params Touch[] pTouches)
		{
			s_Touches = (Touch[])pTouches.Clone();
		}

		/// <summary>Stand-in control: moves the mouse and holds (true) or releases (false) its left button.</summary>
		public static void SetMouse(Vector3 pPosition, bool pPressed)
		{
			mousePosition = pPosition;
			s_MouseDown |= pPressed && !s_MouseHeld;
			s_MouseUp |= !pPressed && s_MouseHeld;
			s_MouseHeld = pPressed;
		}

		internal static void EndFrame()
		{
			s_Down.Clear();
			s_Up.Clear();
			s_MouseDown = false;
			s_MouseUp = false;
		}

		internal static void Reset()
		{
			s_Held.Clear();
			s_Touches = new Touch[0];
			s_MouseHeld = false;
			mousePosition = Vector3.zero;
			EndFrame();
		}
	}
}
