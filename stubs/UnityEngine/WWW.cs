// Stand-in for the engine's WWW: reads local files.
namespace UnityEngine
{
	public class WWW
	{
	}
}
