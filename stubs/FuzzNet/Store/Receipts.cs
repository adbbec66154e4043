// Stand-in for the game server client library's purchase receipt verification requests.
namespace FuzzNetClient.SimpleIAP.SimpleVerification
{
	/// <summary>
	/// Asks the server whether a Google Play receipt (base64 of its text) is genuine and paid.
	/// </summary>
	public class VerifyGooglePlayReceipt : FuzzNetRequest
	{
		public string Receipt;

		public VerifyGooglePlayReceipt(string pBase64Receipt)
		{
			Receipt = pBase64Receipt;
		}

		/// <summary>
		/// The server's verdict; null until it has answered.
		/// </summary>
		public bool? IsConfirmedAndProperlySigned
		{
			get { return VerifyReceiptResponse.Verdict(this); }
		}
	}

	/// <summary>
	/// Asks the server whether an Amazon receipt (base64 of its text) is genuine and paid.
	/// </summary>
	public class VerifyAmazonReceipt : FuzzNetRequest
	{
		public string Receipt;

		public VerifyAmazonReceipt(string pBase64Receipt)
		{
			Receipt = pBase64Receipt;
		}

		public bool? IsConfirmedAndProperlySigned
		{
			get { return VerifyReceiptResponse.Verdict(this); }
		}
	}

	public class VerifyReceiptResponse : FuzzNetClientSerialisable
	{
		public bool IsConfirmedAndProperlySigned;

		internal static bool? Verdict(FuzzNetRequest pRequest)
		{
			VerifyReceiptResponse lResponse = pRequest.fuzznetResponse as VerifyReceiptResponse;
			return lResponse == null ? (bool?)null : lResponse.IsConfirmedAndProperlySigned;
		}
	}
}
