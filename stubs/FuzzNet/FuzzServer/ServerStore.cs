// Stand-in for the game's online server: its store catalogue, purchase receipt checks and redeem codes.
using System;
using System.Collections.Generic;
using System.Text;
using FuzzNetClient.HugoTrollRace2.RedeemCodes;
using FuzzNetClient.SimpleIAP.SimpleVerification;
using FuzzNetClient.Store.Cache;
using FuzzNetClient.Store.Core;

namespace FuzzNetClient.FuzzServer
{
	public partial class Server
	{
		public partial class Player
		{
			/// <summary>
			/// The codes the player has redeemed.
			/// </summary>
			public readonly HashSet<string> RedeemedCodes = new HashSet<string>();
		}

		/// <summary>
		/// Each redeem code's reward (Resources/FuzzServer/RedeemCodes).
		/// </summary>
		public Dictionary<string, object> RedeemCodes;

		/// <summary>
		/// The store fronts the server sells (starts as the bundled snapshot).
		/// </summary>
		public GetStoreFrontsResponse StoreFronts;

		/// <summary>
		/// The revision of StoreFronts and the lowest bundled catalogue version that reads it.
		/// </summary>
		public GetStoreDataVersionResponse StoreVersion;

		private void RegisterStore()
		{
			StoreFronts = Load<GetStoreFrontsResponse>(SNAPSHOT_PATH + "StoreFronts");
			StoreVersion = Load<GetStoreDataVersionResponse>(SNAPSHOT_PATH + "StoreVersion");

			Register<GetStoreDataVersion>((pRequest, pPlayer) => StoreVersion);
			Register<GetStoreFronts>((pRequest, pPlayer) => StoreFronts);
			Register<VerifyGooglePlayReceipt>((pRequest, pPlayer) => new VerifyReceiptResponse { IsConfirmedAndProperlySigned = IsPaidReceipt(pRequest.Receipt) });
			Register<VerifyAmazonReceipt>((pRequest, pPlayer) => new VerifyReceiptResponse { IsConfirmedAndProperlySigned = IsPaidReceipt(pRequest.Receipt) });

			RedeemCodes = LoadJson("FuzzServer/RedeemCodes") as Dictionary<string, object> ?? new Dictionary<string, object>();
			Register<RedeemCode>((pRequest, pPlayer) =>
			{
				object lReward;
				if (!RedeemCodes.TryGetValue(pRequest.Code, out lReward))
				{
					return new OperationFailedEntryNotFoundError("No code " + pRequest.Code + ".");
				}
				if (!pPlayer.RedeemedCodes.Add(pRequest.Code))
				{
					return new CodeAlreadyRedeemedError { message = "The code " + pRequest.Code + " is already redeemed." };
				}
				return new RedeemCodeResponse { Reward = MiniJSON.Json.Serialize(lReward) };
			});
		}

		/// <summary>
		/// The store is asked whether it issued the receipt for a paid purchase (the billing
		/// stand-in pays only when a test makes it).
		/// </summary>
		private static bool IsPaidReceipt(string pBase64Receipt)
		{
			return Unibiller.IsPaidReceipt(Encoding.UTF8.GetString(Convert.FromBase64String(pBase64Receipt)));
		}

		private static T Load<T>(string pPath) where T : FuzzNetClientSerialisable, new()
		{
			System.Collections.Generic.Dictionary<string, object> lData = LoadJson(pPath) as System.Collections.Generic.Dictionary<string, object>;
			if (lData == null)
			{
				return null;
			}
			T lObject = new T();
			lObject.Deserialise(lData);
			return lObject;
		}
	}
}
