// Stand-in for the game server client library's sign-in and device requests: Facebook sign-in,
// push registration, the player's locale and region, and the mystery box settings.
namespace FuzzNetClient.Facebook.SignIn
{
	/// <summary>
	/// Links a Facebook account to this device's player (or finds the player it is already linked to).
	/// </summary>
	public class ConnectFacebook : FuzzNetRequest
	{
		public string UserId;
		public string AccessToken;

		public ConnectFacebook(string pUserId)
		{
			UserId = pUserId;
		}

		public ConnectFacebook(string pUserId, string pAccessToken)
		{
			UserId = pUserId;
			AccessToken = pAccessToken;
		}
	}

	public class ConnectFacebookResponse : FuzzNetClientSerialisable
	{
		public string DisplayName;
		public string NewAccessToken;
		/// <summary>
		/// The player the Facebook account belongs to.
		/// </summary>
		public string ExistingIdentifier;
	}

	/// <summary>
	/// Unlinks the Facebook account from this device's player.
	/// </summary>
	public class DisconnectFacebook : FuzzNetRequest
	{
		public string UserId;
	}

	/// <summary>
	/// The player has no Facebook account linked.
	/// </summary>
	public class FacebookRequiresLogin : FuzzNetError
	{
		public FacebookRequiresLogin()
		{
		}

		public FacebookRequiresLogin(string pMessage) : base(pMessage)
		{
		}
	}
}

namespace FuzzNetClient.PushNotifications
{
	public static class PushNotifier
	{
		public enum PushNotificationPlatform
		{
			Android
		}

		/// <summary>
		/// Registers this device's push registration id with the player.
		/// </summary>
		public class RegisterDevice : FuzzNetRequest
		{
			public string RegistrationId;
			public PushNotificationPlatform Platform;

			public RegisterDevice(string pRegistrationId, PushNotificationPlatform pPlatform)
			{
				RegistrationId = pRegistrationId;
				Platform = pPlatform;
			}
		}
	}
}

namespace FuzzNetClient.Localisation.Core
{
	/// <summary>
	/// Tells the server the player's language (two letters) and UTC offset (milliseconds).
	/// </summary>
	public class RegisterUserLocale : FuzzNetRequest
	{
		public string LanguageCode;
		public long TimeZoneOffset;
	}
}

namespace FuzzNetClient.GeoIP.GeoLocation
{
	/// <summary>
	/// Asks where the client connects from.
	/// </summary>
	public class GetRegionInformation : FuzzNetRequest
	{
	}

	public class GetRegionInformationResponse : FuzzNetClientSerialisable
	{
		/// <summary>
		/// The country's ISO code, or "unknown".
		/// </summary>
		public string CountryIsoCode;
	}
}

namespace FuzzNetClient.HugoTrollRace2.MysteryBox
{
	/// <summary>
	/// Asks for the settings of the mystery box rewarded for watching adverts.
	/// </summary>
	public class MysteryBoxRequest : FuzzNetRequest
	{
	}

	public class MysteryBoxResponse : FuzzNetClientSerialisable
	{
		public class Prize
		{
			public string prizeName;
			public double probability;
			public int quantityMin;
			public int quantityMax;
		}

		public bool IsEnabled;
		/// <summary>
		/// How many adverts a day may earn a box.
		/// </summary>
		public int MaxAdViews;
		public Prize[] PrizeList;
	}
}
