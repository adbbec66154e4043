// Stand-in for the engine's immediate-mode GUI (GUI, GUILayout, GUIStyle): nothing is drawn and no
// button is ever pressed; OnGUI is not sent by the stand-in's loop.
namespace UnityEngine
{
	public class GUIStyleState
	{
		public Color textColor { get; set; } = Color.black;
	}

	public class GUIStyle
	{
		public int fontSize { get; set; }

		public GUIStyleState normal { get; set; } = new GUIStyleState();
	}

	public sealed class GUILayoutOption
	{
	}

	public static class GUI
	{
		public static bool enabled { get; set; } = true;

		public static Color contentColor { get; set; } = Color.white;

		public static Color backgroundColor { get; set; } = Color.white;

		public static void Label(Rect pPosition, string pText)
		{
		}

		public static void Label(Rect pPosition, string pText, GUIStyle pStyle)
		{
		}

		public static void Box(Rect pPosition, string pText)
		{
		}

		public static bool Button(Rect pPosition, string pText)
		{
			return false;
		}

		public static string TextField(Rect pPosition, string pText)
		{
			return pText;
		}

		public static void DragWindow()
		{
		}

		public static void DragWindow(Rect pPosition)
		{
		}
	}

	public static class GUILayout
	{
		public static void Label(string pText, params GUILayoutOption[] pOptions)
		{
		}

		public static bool Button(string pText, params GUILayoutOption[] pOptions)
		{
			return false;
		}

		public static void Space(float pPixels)
		{
		}

		public static void BeginVertical(string pStyle, params GUILayoutOption[] pOptions)
		{
		}

		public static void BeginVertical(params GUILayoutOption[] pOptions)
		{
		}

		public static void EndVertical()
		{
		}

		/// <summary>
		/// Gives back the selection it was passed, as no click ever reaches this stub, while Unity
		/// returns the newly clicked index.
		/// </summary>
		public static int SelectionGrid(int pSelected, string[] pTexts, int pXCount, params GUILayoutOption[] pOptions)
		{
			return pSelected;
		}
	}
}
