using UnityEngine;

/// <summary>
/// A notification badge: naming it registers it with the badge manager, which then shows the count
/// of that name on it; it is only visible while the count is above zero.
/// </summary>
public class FFBadgeHandlerBase : MonoBehaviour
{
	private string m_BadgeName;

	public string BadgeName
	{
		get { return m_BadgeName; }
		set
		{
			m_BadgeName = value;
			SingletonMonoBehaviour<FFBadgeManager>.Instance.AddHandler(this);
		}
	}

	public virtual void UpdateCounterText(int lCount)
	{
		gameObject.SetActive(lCount > 0);
	}
}
