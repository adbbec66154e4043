// Stand-in for NGUI's UIDragScrollView: marks an object whose drags scroll its scroll view (no input).
using UnityEngine;

public class UIDragScrollView : MonoBehaviour
{
}
