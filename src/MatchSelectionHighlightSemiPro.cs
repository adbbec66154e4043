/*
 * Overlays a clickable clone of the first match tile on a foreground panel for the tutorial. The
 * real tile container stays hidden until coach mode starts. A click either opens the coin popup,
 * at the Free1v1Entry stage, or starts a forced coach match in the tile's category.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Local = LocalisationEnum;
using LocMan = SingletonMonoBehaviour<LocalisationManager>;

public class MatchSelectionHighlightSemiPro : UISingletonScreen<MatchSelectionHighlightSemiPro>
{
	protected override string m_ScreenName { get { return "MatchSelectionHighlightSemiProInner"; } }

	[SerializeField]
	private Transform m_Panel = null;

	[SerializeField]
	private UIGrid m_MatchItemContainer = null;

	private Transform m_Highlight = null;
	private Transform m_Target = null;

	public override void ShowMenu()
	{
		// Keeps only one highlight clone, destroying the one left from an earlier showing.
		if (m_Highlight != null)
		{
			Destroy(m_Highlight.gameObject);
		}

		base.ShowMenu();
	}

	public override void ShowMenu_InvokeNextFrame()
	{
		base.ShowMenu_InvokeNextFrame();

		StartCoroutine(LookForTarget());
	}

	IEnumerator LookForTarget()
	{
		while (true)
		{
			// Polls every end of frame until the grid has a first child, since its tiles may not
			// exist yet when the screen opens.
			m_Target = m_MatchItemContainer.GetChild(0);

			if (m_Target == null)
			{
				yield return new WaitForEndOfFrame();
				continue;
			}

			m_Highlight = Instantiate(m_Target);
			NGUITools.SetChildLayer(m_Highlight, LayerMask.NameToLayer("UIFore"));

			m_Highlight.SetParent(m_Panel);

			// The target's local scale is multiplied by each ancestor's scale up to "UI Root". For
			// example, a local 1 under parents of 0.5 and 2 gives the clone an effective scale of
			// 1.
			var scale = m_Target.localScale;
			var p = m_Target.parent;
			if (p.name == "UI Root")
			{
				p = null;
			}
			while (p != null)
			{
				scale.x *= p.localScale.x;
				scale.y *= p.localScale.y;
				scale.z *= p.localScale.z;
				p = p.parent;
				if (p.name == "UI Root")
				{
					p = null;
				}
			}

			m_Highlight.transform.position = m_Target.transform.position;
			m_Highlight.transform.localScale = scale;
			UIWidget w = m_Highlight.GetComponent<UIWidget>();

			w.transform.position = Vector3.zero;

			// The real container is hidden so only the clone is visible. PlayCoachMode shows it
			// again.
			m_MatchItemContainer.gameObject.SetActive(false);

			m_Highlight.GetComponent<OneVsOneConfigTile>().SetupForFTUX(new EventDelegate(OnClick));

			break;
		}
	}

	public override void HideMenu()
	{
		base.HideMenu();
	}

	protected override void BackButton()
	{
	}


	void OnClick()
	{
		// At Free1v1Entry, the tile's entry cost is offered as coins first. Every other stage goes
		// straight to coach matchmaking.
		if (FTUX.Level == FTUX.Stage.Free1v1Entry)
		{
			PopupCoinsToPlay();
		}
		else
		{
			PlayCoachMode();
		}
	}

	void PopupCoinsToPlay()
	{
		HoldOnHereIsCoins.Instance.SetCoins(m_Target.GetComponent<OneVsOneConfigTile>().EntryCost);
		HoldOnHereIsCoins.Instance.ShowMenu();
	}

	void PlayCoachMode()
	{
		HideMenu();
		GameController.Instance.ActiveGameType = GameController.GameType.OneVsOne;
		OneVsOneMatchmakingScreen.Instance.m_ActiveSearchCategory = m_Target.GetComponent<OneVsOneConfigTile>().Category;
		OneVsOneMatchmakingScreen.Instance.ShowMenuForceCoach();

		m_MatchItemContainer.gameObject.SetActive(true);
	}
}
