// Stand-in for UnityEngine.SceneManagement.SceneManager: loading a scene by name clears the old scene
// at the end of the frame (but for the objects kept by DontDestroyOnLoad) and hands the name to the
// host through EngineLoop.SceneLoader.
namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		internal static string s_ActiveScene = "";

		public static void LoadScene(string pSceneName)
		{
			EngineLoop.RequestScene(pSceneName);
		}
	}
}
