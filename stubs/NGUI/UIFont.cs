// Stand-in for NGUI's UIFont: holds the dynamic font that labels use.
using UnityEngine;

public class UIFont : MonoBehaviour
{
	public Font dynamicFont;
}
