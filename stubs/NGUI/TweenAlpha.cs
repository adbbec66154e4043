// Stand-in for NGUI's TweenAlpha: tweens the alpha of the widget or panel on its object (else the
// first widget below it).
using UnityEngine;

public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;

	public float value
	{
		get
		{
			UIPanel lPanel = GetComponent<UIPanel>();
			if (lPanel != null)
			{
				return lPanel.alpha;
			}
			UIWidget lWidget = Widget();
			return lWidget != null ? lWidget.alpha : 1f;
		}
		set
		{
			UIPanel lPanel = GetComponent<UIPanel>();
			if (lPanel != null)
			{
				lPanel.alpha = value;
				return;
			}
			UIWidget lWidget = Widget();
			if (lWidget != null)
			{
				lWidget.alpha = value;
			}
		}
	}

	private UIWidget Widget()
	{
		UIWidget lWidget = GetComponent<UIWidget>();
		return lWidget != null ? lWidget : GetComponentInChildren<UIWidget>();
	}

	protected override void OnUpdate(float pFactor, bool pIsFinished)
	{
		value = Mathf.Lerp(from, to, pFactor);
	}
}
