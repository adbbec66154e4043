// Stand-in for NGUI's UIDragScrollView: holds the scroll view that drags on its object would scroll
// (there is no dragging here).
using UnityEngine;

public class UIDragScrollView : MonoBehaviour
{
	public UIScrollView scrollView;
}
