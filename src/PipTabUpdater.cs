/*
 * Builds one pip per tab under a grid, then fades each pip every frame by how far the horizontal
 * scroller has moved into that tab's page. SetTabInfo must run before Update does any work.
 */
using UnityEngine;

public class PipTabUpdater : MonoBehaviour 
{
	[SerializeField]
	private GameObject m_PipPrefab;

	[SerializeField]
	private UIGrid m_PipContainer;
	
	[SerializeField]
	private UIGrid m_PageContainer;
	
	[SerializeField]
	private Transform m_TabScroller;
	
	[SerializeField]
	private AnimationCurve m_AlphaCurve;

	private PipTab[] m_PipTabs;
	private float m_PageWidth;

	public void SetTabInfo(int lTabCount)
	{
		// Old pips are removed first, so calling this again replaces the set instead of adding to
		// it.
		Generic.DestroyChildren(m_PipContainer.gameObject);

		m_PipTabs = new PipTab[lTabCount];

		for (int i = 0; i < lTabCount; ++i)
		{
			GameObject pip = (GameObject)GameObject.Instantiate(m_PipPrefab);

			PipTab pipTab = pip.GetComponent<PipTab>();
			if (pipTab != null)
			{
				m_PipTabs[i] = pipTab;

				Generic.ObjectAttach(pip.transform, m_PipContainer.transform);
			}
			else
			{
				GameObject.Destroy(pip);
			}
		}

		// Page width is read from the page grid's cell width and sets the scroll window for each
		// pip.
		m_PageWidth = m_PageContainer.cellWidth;
		m_PipContainer.repositionNow = true;
		m_PipContainer.Reposition();
	}

	private void Update()
	{
		// The scroller moves left as later pages come into view, so its x position is negated to
		// get the scroll distance.
		float scrollerPos = m_TabScroller.transform.localPosition.x * -1.0f;
		float halfPageWidth = m_PageWidth / 2.0f;

		if (m_PipTabs == null)
			return;

		for (int i = 0; i < m_PipTabs.Length; ++i)
		{
			// Page i owns a window one page wide centred on i × width. Example: width 100 and i =
			// 1 give 50 to 150, and a scroller at 100 evaluates the curve at 0.5.
			float edge0 = m_PageWidth * i - halfPageWidth;
			float edge1 = edge0 + m_PageWidth;
			if (scrollerPos >= edge0 && scrollerPos <= edge1)
			{
				float delta = edge1 - edge0;
				float pos = scrollerPos - edge0;

				m_PipTabs[i].SetPipAlpha(m_AlphaCurve.Evaluate(pos / delta));
			}
			else
			{
				m_PipTabs[i].SetPipAlpha(0.0f);
			}
		}
	}
}
