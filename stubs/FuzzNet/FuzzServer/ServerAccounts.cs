// Stand-in for the game's online server: player accounts, Facebook links, device and locale
// registration, the advert configuration and the mystery box settings.
using System.Collections.Generic;
using FuzzNetClient.AdPriority.AdPriority;
using FuzzNetClient.Facebook.SignIn;
using FuzzNetClient.GeoIP.GeoLocation;
using FuzzNetClient.HugoTrollRace2.MysteryBox;
using FuzzNetClient.Localisation.Core;
using FuzzNetClient.PushNotifications;

namespace FuzzNetClient.FuzzServer
{
	public partial class Server
	{
		/// <summary>
		/// The mystery box settings (Resources/FuzzServer/MysteryBoxSettings).
		/// </summary>
		public MysteryBoxResponse MysteryBoxSettings;

		/// <summary>
		/// The advert sectors, providers and flags (Resources/FuzzServer/AdConfiguration).
		/// </summary>
		public GetAdConfigurationResponse AdConfiguration;

		private void RegisterAccounts()
		{
			MysteryBoxSettings = Load<MysteryBoxResponse>("FuzzServer/MysteryBoxSettings");
			AdConfiguration = Load<GetAdConfigurationResponse>("FuzzServer/AdConfiguration");

			Register<ConnectFacebook>((pRequest, pPlayer) =>
			{
				Player lOwner = FindPlayer(lPlayer => lPlayer.FacebookId == pRequest.UserId);
				if (lOwner == null)
				{
					lOwner = pPlayer;
					lOwner.FacebookId = pRequest.UserId;
				}
				if (string.IsNullOrEmpty(lOwner.DisplayName))
				{
					lOwner.DisplayName = pRequest.UserId;
				}
				return new ConnectFacebookResponse
				{
					DisplayName = lOwner.DisplayName,
					NewAccessToken = pRequest.AccessToken ?? System.Guid.NewGuid().ToString("N"),
					ExistingIdentifier = lOwner.Identifier
				};
			});

			Register<DisconnectFacebook>((pRequest, pPlayer) =>
			{
				if (pPlayer.FacebookId == null)
				{
					return new FacebookRequiresLogin("No Facebook account is linked.");
				}
				pPlayer.FacebookId = null;
				return null;
			});

			Register<PushNotifier.RegisterDevice>((pRequest, pPlayer) =>
			{
				pPlayer.PushRegistration = pRequest.RegistrationId;
				return null;
			});

			Register<RegisterUserLocale>((pRequest, pPlayer) =>
			{
				pPlayer.LanguageCode = pRequest.LanguageCode;
				pPlayer.TimeZoneOffset = pRequest.TimeZoneOffset;
				return null;
			});

			// The in-process client connects over loopback, which no address database places in a
			// country.
			Register<GetRegionInformation>((pRequest, pPlayer) => new GetRegionInformationResponse { CountryIsoCode = "unknown" });

			Register<GetAdConfiguration>((pRequest, pPlayer) => AdConfiguration ?? (FuzzNetClientSerialisable)new OperationFailedEntryNotFoundError("No advert configuration."));

			Register<MysteryBoxRequest>((pRequest, pPlayer) => MysteryBoxSettings ?? (FuzzNetClientSerialisable)new OperationFailedEntryNotFoundError("No mystery box settings."));
		}

		private Player FindPlayer(System.Predicate<Player> pMatch)
		{
			foreach (Player lPlayer in m_Players.Values)
			{
				if (pMatch(lPlayer))
				{
					return lPlayer;
				}
			}
			return null;
		}
	}
}
