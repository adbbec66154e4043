using UnityEngine;
using FuzzNetClient.Welrovio.FacebookClan;

/// <summary>
/// A team's badge: the art for the team's icon number on the UITexture beside it; none for no
/// team (-1) or a number without art.
/// </summary>
public class TeamBadge : MonoBehaviour
{
	public Texture2D[] m_Badges = new Texture2D[0];

	public void SetBadge(TeamIcon pIcon)
	{
		int lIndex = (int)pIcon;
		GetComponent<UITexture>().mainTexture = lIndex >= 0 && lIndex < m_Badges.Length ? m_Badges[lIndex] : null;
	}
}
