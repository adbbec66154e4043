using UnityEngine;

/// <summary>
/// Base of the small team rows that offer an action on a team.
/// </summary>
public class TeamDataSmallBar : MonoBehaviour
{
}
