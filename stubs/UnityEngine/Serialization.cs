// Stand-in for the engine's JsonUtility and ISerializationCallbackReceiver.
namespace UnityEngine
{
	public static class JsonUtility
	{
	}

	public interface ISerializationCallbackReceiver
	{
	}
}
