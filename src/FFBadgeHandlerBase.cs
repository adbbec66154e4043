using UnityEngine;

/// <summary>
/// A notification badge: the counter it shows is named by BadgeName, and it is only visible while
/// that count is above zero.
/// </summary>
public class FFBadgeHandlerBase : MonoBehaviour
{
	public string BadgeName { get; set; }

	public virtual void UpdateCounterText(int lCount)
	{
		gameObject.SetActive(lCount > 0);
	}
}
