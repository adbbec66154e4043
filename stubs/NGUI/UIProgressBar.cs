// Stand-in for NGUI's UIProgressBar: holds its value from 0 to 1. UIProgressBar.current is the bar
// whose change is being handled, as NGUI sets it for its change handlers.
using UnityEngine;

public class UIProgressBar : MonoBehaviour
{
	public static UIProgressBar current;

	[SerializeField]
	private float m_Value = 1f;

	public float value
	{
		get { return m_Value; }
		set { m_Value = Mathf.Clamp01(value); }
	}
}
