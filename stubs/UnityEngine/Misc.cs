namespace UnityEngine.SocialPlatforms
{
	public interface IAchievement
	{
	}
}

namespace UnityEngine.Analytics
{
	public static class Analytics
	{
	}
}

namespace UnityEditor
{
}
