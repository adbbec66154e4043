// Stand-in for the game server client library's redeem-code request: the player enters a
// promotion code and the server answers with its reward, once for each player.
namespace FuzzNetClient.HugoTrollRace2.RedeemCodes
{
	/// <summary>
	/// Redeems a code; a code the server does not hold answers OperationFailedEntryNotFoundError.
	/// </summary>
	public class RedeemCode : FuzzNetRequest
	{
		public string Code;
	}

	public class RedeemCodeResponse : FuzzNetClientSerialisable
	{
		/// <summary>
		/// The code's reward as ItemRewarder reads it, e.g. {"Coin":500}.
		/// </summary>
		public string Reward;
	}

	/// <summary>
	/// The player has redeemed the code before.
	/// </summary>
	public class CodeAlreadyRedeemedError : FuzzNetError
	{
	}
}
