/*
 * Keeps one flash sale as the active sale. It restores that sale from the ActiveFlashSaleV2 user
 * setting at startup and replaces it when a bulletin with a different identifier arrives.
 * OnBulletin stamps start and end times, stores the sale as serialised JSON, deletes older keys
 * and raises a FlashSale message. HasActiveSale compares the stored end time with the current
 * time. A debug path builds a sale from inspector JSON and hands it to the bulletin manager.
 */
using FuzzNetClient;
using FuzzNetClient.Bulletin.Core;
using FuzzNetClient.HugoTrollRace2.GameBulletins;
using MessageScreens;
using MiniJSON;
using System;
using System.Collections.Generic;
using UnityEngine;

public class FlashSaleMgr : SingletonMonoBehaviour<FlashSaleMgr>
{
	[SerializeField]
	[Multiline]
	private string debugSalesBulletin;

	public SalesBulletin activeSale
	{
		get;
		private set;
	}

	private void Start()
	{
		// Runs before the read, so a setting cleared here for an account version of 0 is never
		// restored.
		CheckForInvalidPrefs();
		string setting = default(string);
		if (SingletonMonoBehaviour<User>.Instance.GetSetting("ActiveFlashSaleV2", out setting))
		{
			SalesBulletin salesBulletin = new SalesBulletin();
			((FuzzNetSerialisable)salesBulletin).Deserialise(Json.Deserialize(setting) as Dictionary<string, object>);
			// The restored sale keeps its stored timestamps, and expiry is judged later by
			// HasActiveSale.
			activeSale = salesBulletin;
			UISingletonScreen<FlashSalePopup>.Instance.SetupFromBulletin(salesBulletin);
		}
	}

	public void CheckForInvalidPrefs()
	{
		int setting = default(int);
		SingletonMonoBehaviour<User>.Instance.GetSetting("AccountVersion", out setting);
		// A missing AccountVersion setting leaves the default 0, so both flash sale keys are
		// cleared in that case too.
		if (setting == 0)
		{
			SingletonMonoBehaviour<User>.Instance.ClearSetting("ActiveFlashSaleV2");
			SingletonMonoBehaviour<User>.Instance.ClearSetting("ActiveFlashSale");
		}
	}

	public void OnBulletin(SalesBulletin sale)
	{
		// A bulletin with the same identifier as the active sale is ignored, so repeats do not
		// restart its window.
		if (activeSale == null || ((Bulletin)activeSale).Identifier != ((Bulletin)sale).Identifier)
		{
			((GlobalBulletin)sale).StartTimestamp = FuzzNetTime.DateTimeToEpoch(FuzzNetTime.UtcNow, false);
			// A positive TimeWindow sets the end from now. Otherwise the window is derived from
			// the bulletin's end minus the new start, e.g. end 10000 with start 4000 gives a
			// window of 6000.
			if (sale.TimeWindow > 0)
			{
				((GlobalBulletin)sale).EndTimestamp = ((GlobalBulletin)sale).StartTimestamp + sale.TimeWindow;
			}
			else
			{
				sale.TimeWindow = (int)(((GlobalBulletin)sale).EndTimestamp - ((GlobalBulletin)sale).StartTimestamp);
			}
			// A sale whose end has already passed is dropped, and the previous active sale stays.
			if (((GlobalBulletin)sale).EndTimestamp > FuzzNetTime.DateTimeToEpoch(FuzzNetTime.UtcNow, false))
			{
				activeSale = sale;
				SingletonMonoBehaviour<User>.Instance.SetSetting("ActiveFlashSaleV2", ((FuzzNetSerialisable)sale).Serialise());
				SingletonMonoBehaviour<User>.Instance.DeleteKey("ActiveFlashSale");
				SingletonMonoBehaviour<User>.Instance.DeleteKey("ActiveFlashSaleExpiry");
				SingletonMonoBehaviour<User>.Instance.DeleteKey("FlashSaleStartTime");
				SingletonMonoBehaviour<MessageManager>.Instance.CreateMessage("FlashSale", sale);
			}
		}
	}

	public bool HasActiveSale()
	{
		// A sale whose end equals the current time still counts as active.
		return activeSale != null && !(((GlobalBulletin)activeSale).EndTimestamp < FuzzNetTime.DateTimeToEpoch(FuzzNetTime.UtcNow, false));
	}

	[ContextMenu("Execute Debug Bulletin")]
	public void ExecuteDebugBulletin()
	{
		TriggerDebugBulletin(debugSalesBulletin, 3f);
	}

	private void TriggerDebugBulletin(string pJSON, float pExpiryMinutes)
	{
		// Times are in milliseconds here: the default 3 minutes becomes 3 * 60 * 1000 = 180000
		// added to now.
		SalesBulletin salesBulletin = (SalesBulletin)FuzzNetClientTools.ConvertObject(Json.Deserialize(pJSON) as Dictionary<string, object>);
		((Bulletin)salesBulletin).Identifier = "Test Bulletin:" + UnityEngine.Random.Range(0, int.MaxValue);
		((GlobalBulletin)salesBulletin).StartTimestamp = 0L;
		((GlobalBulletin)salesBulletin).EndTimestamp = FuzzNetTime.DateTimeToEpoch(DateTime.UtcNow, false) + (long)(pExpiryMinutes * 60f * 1000f);
		salesBulletin.TimeWindow = (int)(pExpiryMinutes * 60f * 1000f);
		Debug.Log((object)"[FlashSalePopup] Triggering debug sale");
		SingletonMonoBehaviour<BulletinManager>.Instance.HandleBulletins(new Bulletin[1]
		{
			salesBulletin
		});
	}
}
