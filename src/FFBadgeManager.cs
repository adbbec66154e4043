using System.Collections.Generic;

/// <summary>
/// Keeps the notification counts by name and shows each on the badges that carry that name.
/// </summary>
public class FFBadgeManager : SingletonMonoBehaviour<FFBadgeManager>
{
	private readonly Dictionary<string, FFBadge> m_BadgeList = new Dictionary<string, FFBadge>();

	public Dictionary<string, FFBadge> BadgeList
	{
		get { return m_BadgeList; }
	}

	public void SetBadge(string lName, int lCount)
	{
		FFBadge lBadge = GetBadge(lName);
		lBadge.Count = lCount;
		lBadge.Handlers.RemoveAll(lHandler => lHandler == null);
		foreach (FFBadgeHandlerBase lHandler in lBadge.Handlers)
		{
			lHandler.UpdateCounterText(lCount);
		}
	}

	/// <summary>
	/// The badge shows the count of its name from now on.
	/// </summary>
	public void AddHandler(FFBadgeHandlerBase lHandler)
	{
		FFBadge lBadge = GetBadge(lHandler.BadgeName);
		if (!lBadge.Handlers.Contains(lHandler))
		{
			lBadge.Handlers.Add(lHandler);
		}
		lHandler.UpdateCounterText(lBadge.Count);
	}

	private FFBadge GetBadge(string lName)
	{
		FFBadge lBadge;
		if (!m_BadgeList.TryGetValue(lName, out lBadge))
		{
			lBadge = new FFBadge();
			m_BadgeList[lName] = lBadge;
		}
		return lBadge;
	}
}
