// Stand-in for the engine's Java bridge on Android: records the calls it is given.
namespace UnityEngine
{
    public class AndroidJavaObject
    {
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
    }

    public delegate void AndroidJavaRunnable();
}
