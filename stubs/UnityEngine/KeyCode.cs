// Stand-in for UnityEngine.KeyCode: the keys the game reads, with the engine's values.
namespace UnityEngine
{
	public enum KeyCode
	{
		None = 0,
		Escape = 27,
		Space = 32,
		JoystickButton0 = 330
	}
}
