// Stand-in for Google Play Games' PlayGamesPlatform: it records that it was activated and signed
// out; the sign-in itself goes through the engine's Social.
namespace GooglePlayGames
{
	public class PlayGamesPlatform
	{
		public static PlayGamesPlatform Instance { get; private set; } = new PlayGamesPlatform();

		static PlayGamesPlatform()
		{
			UnityEngine.EngineLoop.Resetting += () =>
			{
				Instance = new PlayGamesPlatform();
				Activated = false;
			};
		}

		public static bool Activated { get; private set; }

		public bool SignedOut { get; private set; }

		public static void Activate()
		{
			Activated = true;
		}

		public void SignOut()
		{
			SignedOut = true;
		}
	}
}
