using FuzzNetClient;
using FuzzNetClient.HugoTrollRace2.RedeemCodes;
using UnityEngine;

/// <summary>
/// The popup in which the player enters a promotion code, opened from the settings screen: the
/// server answers whether the code is accepted, and an accepted code's reward is credited.
/// </summary>
public class RedeemCodePanel : UISingletonScreen<RedeemCodePanel>
{
	[SerializeField] private UIInput m_CodeInput = null;
	[SerializeField] private UILabel m_AnswerLabel = null;

	protected override string m_ScreenName
	{
		get
		{
			return "RedeemCode";
		}
	}

	public override void ShowMenu()
	{
		base.ShowMenu();
		m_CodeInput.value = string.Empty;
		m_AnswerLabel.text = string.Empty;
	}

	/// <summary>
	/// The redeem button: sends the entered code to the server; an empty code is not sent.
	/// </summary>
	public void OnRedeemClicked()
	{
		string lCode = m_CodeInput.value.Trim();
		m_AnswerLabel.text = string.Empty;
		if (lCode.Length == 0)
		{
			return;
		}
		GameController.Instance.fuzzNetter.Send(new RedeemCode { Code = lCode, fuzznetRequestCompleteCallback = OnAnswer }, new BasicFuzzNetter.Options { networkErrorAsFuzzNetError = true });
	}

	private void OnAnswer(FuzzNetRequest pRequest)
	{
		LocalisationEnum lAnswer = LocalisationEnum.RedeemCode_Error;
		if (pRequest.fuzznetError is OperationFailedEntryNotFoundError)
		{
			lAnswer = LocalisationEnum.RedeemCode_DoesNotExist;
		}
		else if (pRequest.fuzznetError is CodeAlreadyRedeemedError)
		{
			lAnswer = LocalisationEnum.RedeemCode_AlreadyRedeemed;
		}
		else if (pRequest.fuzznetError == null)
		{
			foreach (ItemRewarder.RewardData lReward in ItemRewarder.ParseRewards(((RedeemCodeResponse)pRequest.fuzznetResponse).Reward))
			{
				ItemRewarder.RewardItem(lReward);
			}
			lAnswer = LocalisationEnum.RedeemCode_Accepted;
		}
		m_AnswerLabel.text = LocalisationManager.Instance.GetLocalisation(lAnswer);
	}
}
