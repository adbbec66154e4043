/*
 * Loading screen singleton that drives a progress bar fill and releases its background texture
 * when hidden.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

public class LoadingScreen : UISingletonScreen<LoadingScreen>
{
	protected override string m_ScreenName
	{
		get
		{
			return "Loading";
		}
	}

	public override void Start()
	{
		base.Start();
	}

	public override void HideMenu()
	{
		if (m_LoadingScreenTexture != null)
		{
			// Frees the texture's asset memory before the base hide runs; a missing UITexture
			// reference skips this step.
			Resources.UnloadAsset(this.m_LoadingScreenTexture.mainTexture);
		}
		base.HideMenu();
	}

	[Header("-Setup-"), SerializeField]
	private UISprite progressBar;

	[UILocalisation(null), SerializeField]
	private string[] hintIdentifiers;

	[SerializeField]
	private UITexture m_LoadingScreenTexture;

	[Header("-Internal-"), Multiline]
	public string bindedHint = string.Empty;

	public void ResetLoadingProgress()
	{
		// Resets the fill so the backwards check in SetLoadingProgress accepts the first values of
		// a new load.
		this.progressBar.fillAmount = 0f;
	}

	public void SetLoadingProgress(float value)
	{
		// Values that run backwards or go past 1 only log an error. The fill is still set to the
		// caller's value.
		if (value < this.progressBar.fillAmount)
		{
			DebugUtil.LogError("Did not expect loading progress to go in reverse! Is the calculation for loading progress going wrong at progress:" + this.progressBar.fillAmount + " attempted to assign progress:" + value, null);
		}
		if (value > 1f)
		{
			DebugUtil.LogError("Did not expect a loading progress value above 1! Is the calculation for loading progress wrong at progress:" + this.progressBar.fillAmount + " attempted to assign progress:" + value, null);
		}
		this.progressBar.fillAmount = value;
	}
}
