using UnityEngine;

// Example data which will be used by TrackContrller
public class EndlessTrackControllerData : MonoBehaviour
{
	/// <summary>
	/// Criteria data consumed by the endless track controller.
	/// </summary>
	public EndlessTrackCriteriaData challengeData;
}
