/*
 * The concrete "InnerShopMenu" shop. On show it blocks interstitial ads and, if store data is
 * missing, hides itself with an error message; otherwise it marks the menu store location, and the
 * next frame opens the IAP tab. On hide it restores ads, the back button, the store location and
 * m_showMore. When FocusOnMysteryBox is set, the next m_ListTable reposition opens the first
 * MysteryBox_ tile and centers the scroll view on it.
 */
using UnityEngine;
using FuzzNetClient.Store.Core;

public class ShopPage : ShopBaseSingleton<ShopPage>, IMessageManagerSpace
{
	protected override string m_ScreenName { get { return "InnerShopMenu"; } }

	/// <summary>
	/// Stays set until a MysteryBox_ tile is found, and is checked only on m_ListTable repositions,
	/// which the Boosts and Earn tabs trigger.
	/// </summary>
	private bool m_FocusOnMysteryBox = false;
	public bool FocusOnMysteryBox { set { m_FocusOnMysteryBox = value; } }

	//------------------------------------------------------------------------
	// IMessageManagerSpace
	//------------------------------------------------------------------------
	public bool AllowMessageManagerMessages { get { return true; } }
	public string MessageManagerSpaceName { get { return "SubMenuInterstitials";} }

	//------------------------------------------------------------------------
	public override void Start()
	{
		base.Start();
		m_ListTable.onReposition += this.OnTableRepositioned;
	}

	//------------------------------------------------------------------------
	public override void ShowMenu()
	{
		base.ShowMenu();
		
		SingletonMonoBehaviour<MiderelAdverts>.Instance.AllowInterstitialAds = false;

		// With no store front list, the shop closes at once and shows an error.
		if ( SingletonMonoBehaviour<StoreManager>.Instance.StoreFrontList == null )
		{
			HideMenu();
			UISingletonScreen<Message>.Instance.DisplaySimpleMessage(SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Error_Title), SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Error_NoStoreData), null, null, false);
		}
		else
		{
			SingletonMonoBehaviour<StoreManager>.Instance.ActiveStoreLocation = StoreManager.StoreLocation.Menu_Store;
		}
	}

	//------------------------------------------------------------------------
	public override void ShowMenu_InvokeNextFrame()
	{
		base.ShowMenu_InvokeNextFrame();
		// Forced, so the IAP tab is rebuilt on every open.
		ShowScreen( eScreen.IAP, true );
	}
	
	//------------------------------------------------------------------------
	public override void HideMenu()
	{
		base.HideMenu();
		SingletonMonoBehaviour<MiderelAdverts>.Instance.AllowInterstitialAds = true;

		// The back button goes back to exiting the application.
		SingletonMonoBehaviour<GameController>.Instance.BackButtonFN = SingletonMonoBehaviour<UI>.Instance.ExitApplicationCallback;

		SingletonMonoBehaviour<StoreManager>.Instance.ActiveStoreLocation = StoreManager.StoreLocation.Unknown;

		// Undoes the IAP tab having switched m_showMore off.
		UISingletonScreen<NeedMoreTicketsPopup>.Instance.m_showMore = true;
	}

	//------------------------------------------------------------------------
	private void OnTableRepositioned()
	{
		if ( m_FocusOnMysteryBox == true )
		{
			UIScrollView scrollView = m_ListTable.transform.parent.GetComponent<UIScrollView>();

			for ( int i = 0 ; i < m_ListTable.transform.childCount ; i++ )
			{
				StoreItemTile data = m_ListTable.transform.GetChild(i).GetComponent<StoreItemTile>();
				if ( data != null && data.StoreItem != null && data.StoreItem.Name.StartsWith("MysteryBox_") == true )
				{
					data.Toggle();

					UICenterOnChild center = scrollView.transform.GetChild(0).GetComponent<UICenterOnChild>();
					center.enabled = true;

					// Calls ScrollToItemDelayed by name after 0.3 s, passing the tile.
					this.InvokeFF("ScrollToItemDelayed", 0.3f, data);

					m_FocusOnMysteryBox = false;
					break;
				}
			}
		}
	}

	//------------------------------------------------------------------------
	// Required delay between toggle opening and spring panel
	public void ScrollToItemDelayed(StoreItemTile data)
	{
		UIScrollView scrollView = m_ListTable.transform.parent.GetComponent<UIScrollView>();
		SpringPanel spring = scrollView.GetComponent<SpringPanel>();
		spring.enabled = true;

		UICenterOnChild center = scrollView.transform.GetChild(0).GetComponent<UICenterOnChild>();
		center.CenterOn(data.transform);
		// Subscribed for one centering only; SpringToMysteryBoxComplete removes the handler.
		center.onFinished += this.SpringToMysteryBoxComplete;
	}

	//------------------------------------------------------------------------
	private void SpringToMysteryBoxComplete()
	{
		UIScrollView scrollView = m_ListTable.transform.parent.GetComponent<UIScrollView>();
		UICenterOnChild center = scrollView.transform.GetChild(0).GetComponent<UICenterOnChild>();
		center.onFinished -= this.SpringToMysteryBoxComplete;
		// Centering is switched off again, matching the disabled state ShowMenu_InvokeNextFrame
		// sets.
		center.enabled = false;
	}
}
