using System;
using FuzzNetClient;
using FuzzNetClient.HugoTrollRace2.GameBulletins;
using MessageScreens;

/// <summary>
/// A popup for a time-limited sale that the server announces in a bulletin: queued as a message,
/// shown while the sale runs and closed when it ends, on the server's clock.
/// </summary>
public abstract class SalePopupBase<T> : UISingletonScreen<T>, IMessage where T : class
{
	protected DateTime _targetTime;

	public void SetupFromBulletin(SalesBulletin lSale)
	{
		_targetTime = FuzzNetTime.EpochToDateTime(lSale.EndTimestamp);
	}

	public virtual void Update()
	{
		if ( IsScreenActive && FuzzNetTime.UtcNow >= _targetTime )
		{
			HideMenu();
		}
	}

	public void MessageSetup(MessageManager.MessageData lMessageData)
	{
		SalesBulletin lSale = lMessageData.messageData as SalesBulletin;
		if ( lSale != null )
		{
			SetupFromBulletin(lSale);
		}
	}

	public bool ReadyToDisplayMessage()
	{
		return FuzzNetTime.UtcNow < _targetTime;
	}

	public void OnMessageManagerWillShow()
	{
	}

	public void OnTestMessage(out object lMessageData)
	{
		lMessageData = null;
	}
}
