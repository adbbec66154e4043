// Stand-in for the game's online server: its store catalogue and purchase receipt checks.
using System;
using System.Text;
using FuzzNetClient.SimpleIAP.SimpleVerification;
using FuzzNetClient.Store.Cache;
using FuzzNetClient.Store.Core;

namespace FuzzNetClient.FuzzServer
{
	public partial class Server
	{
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
