/*
 * Lets a page indicator set the alpha of this pip's widget.
 */
using UnityEngine;

public class PipTab : MonoBehaviour
{
	[SerializeField] private UIWidget m_Pip;

	public void SetPipAlpha(float lAlpha)
	{
		m_Pip.alpha = lAlpha;
	}
}
