// Stand-in for the engine's audio types: clips and sources hold what the game sets; nothing is heard.
namespace UnityEngine
{
	public class AudioClip : Object
	{
	}

	public class AudioSource : Behaviour
	{
	}
}
