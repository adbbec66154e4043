using UnityEngine;
using FuzzNetClient.Bulletin.Core;
using FuzzNetClient.Store.Core;
using FuzzNetClient.HugoTrollRace2.GameBulletins;
using FuzzNetClient;
using MiniJSON;
using MessageScreens;
using System.Collections.Generic;

/// <summary>
/// Shows server-pushed sale popups. The sale is kept in the user's settings so its popup can come
/// back after a restart.
/// </summary>
public class PushSaleMgr : SingletonMonoBehaviour<PushSaleMgr> {

	[SerializeField, Multiline] string debugSalesBulletin;
	/// <summary>
	/// The active sale on this peer. It is still possible for a valid sale to be null.
	/// </summary>
	public PushSalesBulletin activeSale { get; private set; }
	/// <summary>
	/// The last sale this peer has seen as a string.
	/// </summary>
    string lastSeenIdentifier;

    public void Start() {
		User.Instance.GetSetting("PushSale LastSeen", out lastSeenIdentifier);

		// get last sale from settings and if valid re-display popup.
		string lCurrentSale;
		if(User.Instance.GetSetting("PushSale", out lCurrentSale)) {
			PushSalesBulletin lSale = new PushSalesBulletin();
			// Reading back from settings requires the setting to hold a JSON object.
			lSale.Deserialise(Json.Deserialize(lCurrentSale) as Dictionary<string, object>);
			// After a restart, the popup only shows again if the sale has not been marked as seen
			// and has not ended. Timestamps are epoch values compared in UTC.
			if(lastSeenIdentifier != lSale.Identifier && lSale.EndTimestamp > FuzzNetTime.DateTimeToEpoch(FuzzNetTime.UtcNow)) {
				activeSale = lSale;
				MessageManager.Instance.CreateMessage("PushSale", lSale);
			}
		}
    }

	public void OnBulletin(PushSalesBulletin sale) {

		// don't show this bulletin if it's already been triggered.
		if (activeSale != null && activeSale.Identifier == sale.Identifier) {
			return;
		}
		// don't show this bulletin if the end date has passed.
		if (sale.EndTimestamp <= FuzzNetTime.DateTimeToEpoch(FuzzNetTime.UtcNow)) {
			return;
		}
            
		activeSale = sale;
		// The sale is saved before the popup is created, so it survives a restart.
		User.Instance.SetSetting("PushSale", activeSale.Serialise());
		MessageManager.Instance.CreateMessage("PushSale", activeSale);
	}

	public void MarkAsSeen() {
		// This needs a sale received in the current session or restored and shown in Start.
		lastSeenIdentifier = activeSale.Identifier;
		User.Instance.SetSetting("PushSale LastSeen", activeSale.Identifier);
	}

	[ContextMenu( "Execute Debug Bulletin" )]
	public void ExecuteDebugBulletin()
	{
		TriggerDebugBulletin(debugSalesBulletin, 3f, false);
	}

	private void TriggerDebugBulletin(string pJSON, float pExpiryMinutes, bool randomId)
	{
		PushSalesBulletin lSalesBulletin = (PushSalesBulletin)FuzzNetClientTools.ConvertObject(Json.Deserialize(pJSON) as Dictionary<string, object>);
		// Without a random id every debug sale has the same identifier, so repeats are ignored
		// while one is active.
		lSalesBulletin.Identifier = "Test Bulletin:" + (randomId ? Random.Range(0, int.MaxValue) : 0);
		lSalesBulletin.StartTimestamp = 0;
		// Epoch timestamps here are in milliseconds. Example: 3 minutes adds 180,000.
		lSalesBulletin.EndTimestamp = FuzzNetTime.DateTimeToEpoch(FuzzNetTime.UtcNow) + (long)(pExpiryMinutes * 60 * 1000);
		lSalesBulletin.TimeWindow = 0;


		Debug.Log("[PushSalePopup] Triggering debug sale");
		SingletonMonoBehaviour<BulletinManager>.Instance.HandleBulletins(new Bulletin[]{lSalesBulletin});
	}
}
