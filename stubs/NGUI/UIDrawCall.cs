// Stand-in for NGUI's UIDrawCall: only its clipping modes, which panels hold.
using UnityEngine;

public class UIDrawCall : MonoBehaviour
{
	public enum Clipping
	{
		None,
		SoftClip,
	}
}
