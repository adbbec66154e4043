using UnityEngine;

/// <summary>
/// The first-purchase tutorial, shown over the front end (and at a tutorial step of the run or
/// the end flow) once the run tutorial is done and until the player has been through it; closing
/// it marks it complete. While it shows, the store lists its "Tutorial" packs. Its purchase is
/// paid like any other.
/// </summary>
public class PurchaseTutorial : UISingletonScreen<PurchaseTutorial>
{
	private const string COMPLETE_KEY = "Tutorial_Purchase";

	protected override string m_ScreenName { get { return "InnerPurchaseTutorial"; } }

	public bool IsTutorialComplete()
	{
		bool lComplete;
		SingletonMonoBehaviour<User>.Instance.GetSetting(COMPLETE_KEY, out lComplete);
		return lComplete;
	}

	public bool IsTutorialActive()
	{
		return IsScreenActive && !IsTutorialComplete();
	}

	/// <summary>
	/// Nothing is given free: the store charges the tutorial's purchase as usual.
	/// </summary>
	public bool IsPurchaseFree()
	{
		return false;
	}

	/// <summary>
	/// Opens the tutorial if it is due; if not, the runner's controls are given back at once.
	/// </summary>
	public void SetupTutorialUI()
	{
		if (IsDue())
			ShowMenu();
		else
			PlayerController.Instance.ControlState = PlayerController.eControlState.Driving;
	}

	/// <summary>
	/// Shows only while due.
	/// </summary>
	public override void ShowMenu()
	{
		if (IsDue())
			base.ShowMenu();
	}

	/// <summary>
	/// Due after the run tutorial and until this one is complete.
	/// </summary>
	bool IsDue()
	{
		return !IsTutorialComplete() && SingletonMonoBehaviour<GameController>.Instance.tutorialComplete;
	}

	/// <summary>
	/// Closing the tutorial completes it and gives the runner's controls back.
	/// </summary>
	public override void HideMenu()
	{
		if (IsScreenActive)
		{
			SingletonMonoBehaviour<User>.Instance.SetSetting(COMPLETE_KEY, true);
			PlayerController.Instance.ControlState = PlayerController.eControlState.Driving;
		}

		base.HideMenu();
	}
}
