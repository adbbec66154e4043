/*
 * Sets a UISprite's name from a league index into ICONS: 3 gives "gold", and out-of-range values
 * such as -1 or 9 fall back to "starters".
 */
using UnityEngine;

public class LeagueIcon : MonoBehaviour
{
	private static readonly string[]	ICONS		= { "world", "champion", "allstar", "gold", "silver", "bronze", "starters" };

	UISprite							m_Sprite	= null;

	UISprite sprite { get
	{
		if (m_Sprite == null)
			m_Sprite = gameObject.GetOrAddComponent<UISprite>();

		return m_Sprite;
	} }

	public void SetLeague(int league)
	{
		if (league < 0 || league >= ICONS.Length)
			league = ICONS.Length - 1;

		sprite.spriteName = ICONS[league];
	}
}
