// Stand-in for the engine's immediate-mode GUI (GUI, GUILayout, GUIStyle, Event): nothing is drawn.
namespace UnityEngine
{
	public static class GUI
	{
	}

	public static class GUILayout
	{
	}

	public class GUIStyle
	{
	}

	public class Event
	{
	}
}
