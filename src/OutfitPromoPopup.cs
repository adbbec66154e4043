using System.Collections.Generic;
using FuzzNetClient.HugoTrollRace2.GameBulletins;

/// <summary>
/// The outfit sale promotion: holds the outfit sale bulletins of the last batch the server sent.
/// </summary>
public class OutfitPromoPopup : UISingletonScreen<OutfitPromoPopup>
{
	private List<OutfitSaleBulletin> m_Bulletins = new List<OutfitSaleBulletin>();

	public void SetBulletins(List<OutfitSaleBulletin> lBulletins)
	{
		m_Bulletins = lBulletins;
	}
}
