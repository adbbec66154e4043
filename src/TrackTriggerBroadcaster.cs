using UnityEngine;

/// <summary>
/// Attach this class to a trigger prefab to have it passthough trigger events to track children.
/// </summary>
public class TrackTriggerBroadcaster : MonoBehaviour
{
}
