// Stand-in for the game server client library's bulletins: messages the server posts to players
// (sales, gifts, event notices), and marking them read.
namespace FuzzNetClient.Bulletin.Core
{
	public class Bulletin : FuzzNetClientSerialisable
	{
		public string Identifier;
	}

	/// <summary>
	/// A bulletin for every player, shown between its start and end (epoch milliseconds).
	/// </summary>
	public class GlobalBulletin : Bulletin
	{
		public long StartTimestamp;
		public long EndTimestamp;
	}

	public class GetBulletinsResponse : FuzzNetClientSerialisable
	{
		public Bulletin[] Bulletins;
	}

	/// <summary>
	/// Asks for the bulletins of a test document the server holds.
	/// </summary>
	public class GetDebugBulletins : FuzzNetRequest
	{
		public string DebugDocumentName;
	}

	/// <summary>
	/// The player has dealt with these bulletins; the server stops sending them.
	/// </summary>
	public class MarkBulletinsAsRead : FuzzNetRequest
	{
		public string[] Identifiers;
	}
}

namespace FuzzNetClient.HugoTrollRace2.GameBulletins
{
	using FuzzNetClient.Bulletin.Core;

	/// <summary>
	/// A flash sale; TimeWindow (milliseconds) is how long it runs from when the player sees it.
	/// </summary>
	public class SalesBulletin : GlobalBulletin, FuzzNetSerialisable
	{
		public int TimeWindow;
	}

	/// <summary>
	/// A sale announced by a push notification.
	/// </summary>
	public class PushSalesBulletin : GlobalBulletin
	{
		public int TimeWindow;
	}

	/// <summary>
	/// A sale on outfits.
	/// </summary>
	public class OutfitSaleBulletin : GlobalBulletin
	{
	}
}

namespace FuzzNetClient.HugoTrollRace2.DailyEventBulletins
{
	public class DailyEventBulletin : FuzzNetClient.Bulletin.Core.GlobalBulletin
	{
	}
}

namespace FuzzNetClient.HugoTrollRace2.Gifting
{
	/// <summary>
	/// A gift a friend sent the player.
	/// </summary>
	public class GiftBulletin : FuzzNetClient.Bulletin.Core.Bulletin
	{
		public class SenderData
		{
			public string Identifier;
			public string DisplayName;
			public string ImageUrl;
		}

		public SenderData Sender = new SenderData();
		public string GiftType;
		public int Quantity;
	}
}
