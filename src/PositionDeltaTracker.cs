/*
 * Shows how a leaderboard entry's league bracket or position has changed since this device last
 * saw it, keeping the last seen values for each entry as JSON in PlayerPrefs. The public overloads
 * pack a player or team entry's bracket and position into a dictionary and pass it on, keyed by
 * prefix and uid. The private SetPositionContext compares that dictionary with the stored copy,
 * stores the new copy when something changed, and chooses what to display. A bracket change goes
 * to ApplyBracketVisualChanges, and every other case goes to ApplyVisualChanges, which shows a
 * stored position delta only within two minutes of the change being recorded.
 */
using UnityEngine;
using System;
using System.Text;
using System.Collections.Generic;
using MiniJSON;

// For 'Bracket Up/Down' this is raw ui-data only, so 'up' as referring to the actual league change, not whether rank has gone up or down.
// For 'Rank Up/Down'  it is raw data, so up/down refers to your rank up/down, not whether your number has gone up or down.

public class PositionDeltaTracker : MonoBehaviour
{
	/// <summary>
	/// Stored keys are this prefix, then m_ContextName, then the caller's prefix and the entry uid.
	/// </summary>
	private const string PLAYERPREFS_KEY_PREFIX 			= "PositionDeltaTracker_";
	private const string BRACKET_KEY 						= "bracket";
	private const string POSITION_KEY 						= "position";
	private const string TIMESTAMP_KEY 						= "timestamp";
	private const string DELTA_KEY 							= "delta";

	/// <summary>
	/// Number of seconds after a recorded change during which its delta is still shown;
	/// ApplyVisualChanges compares it against Unix time.
	/// </summary>
	private const long CHANGE_TIMEOUT 						= 120; //two minutes

	//public
	[Header ("Core Settings")]
	[SerializeField] private UISprite m_PositionDeltaIcon;
	[SerializeField] private UILabel m_PositionDeltaLabel;
	[SerializeField] private LeagueIcon m_BracketDeltaLabel;
	
	[SerializeField] 
	[Tooltip ("Used to separate trackers according to context (e.g. FRIENDS, PLAYER, TEAM)")]
	private string m_ContextName;

	[Header ("Positive Delta")]
	[SerializeField] private float m_PositiveIconRotation;
	[SerializeField] private Color m_PositiveIconColour;
	[SerializeField] private Color m_PositiveLabelColour;

	[Header ("Negative Delta")]
	[SerializeField] private float m_NegativeIconRotation;
	[SerializeField] private Color m_NegativeIconColour;
	[SerializeField] private Color m_NegativeLabelColour;

	[Header ("Offset Components")]
	[SerializeField] private GameObject[] 					m_MoveableElements;
	[SerializeField] private GameObject[] 					m_HideableElements; //hidden when delta is 0, shown otherwise
	[SerializeField] private GameObject	 					m_MoveableOffsetLocator;

	#region Public Methods

	public void SetPositionContext(string lContextPrefix, FuzzNetClient.Welrovio.FacebookClan.PlayerLeaderboardEntry lEntryData)
	{
        Dictionary<string, object> leagueDataForPrefs = new Dictionary<string, object> ();
		// Stored as long because the private overload casts every value back to long, both here
		// and after reading the JSON.
		leagueDataForPrefs[BRACKET_KEY] = (long)lEntryData.bracket;
		leagueDataForPrefs[POSITION_KEY] = (long)lEntryData.position;

		SetPositionContext(lContextPrefix+lEntryData.uid, leagueDataForPrefs);
	}

	public void SetPositionContext(string lContextPrefix, FuzzNetClient.Welrovio.FacebookClan.TeamLeaderboardEntry lEntryData)
	{
		Dictionary<string, object> leagueDataForPrefs = new Dictionary<string, object> ();
		leagueDataForPrefs[BRACKET_KEY] = (long)lEntryData.bracket;
		leagueDataForPrefs[POSITION_KEY] = (long)lEntryData.position;

		SetPositionContext(lContextPrefix+lEntryData.uid, leagueDataForPrefs);

	}

	#endregion // Public Methods



	#region Private Methods

	private void SetPositionContext(string lIdentifier, Dictionary<string, object> lEntryData)
	{
		string itemKey = PLAYERPREFS_KEY_PREFIX + m_ContextName + lIdentifier;
		string playerPrefString = PlayerPrefs.GetString(itemKey, string.Empty);

		const string logPrefix = "[PositionDeltaTracker] ";

		// First sighting of this entry: store it with no timestamp or delta and show nothing,
		// since there is nothing to compare against.
		if(string.IsNullOrEmpty(playerPrefString))
		{
			PlayerPrefs.SetString(itemKey, MiniJSON.Json.Serialize(lEntryData));
			PlayerPrefs.Save();
			ApplyVisualChanges(null);
		}
		else
		{
			Dictionary<string, object> oldData = null;
			try
			{
				// A parse failure or a JSON value that isn't an object is caught below, and the
				// stored string is left as it was.
				oldData = (Dictionary<string, object>)Json.Deserialize(playerPrefString);
			}
			catch (System.Exception)
			{
				Debug.LogError (logPrefix + "Failed parsing JSON("+itemKey+"):" + playerPrefString);
				ApplyVisualChanges(null);
				return;
			}

			// A league change takes priority over a position change; the delta is set to 0 so that
			// later refreshes, which redisplay this stored copy, blank the position display.
			if((long)lEntryData[BRACKET_KEY] != (long)oldData[BRACKET_KEY])
			{
				ApplyBracketVisualChanges((long)oldData[BRACKET_KEY], (long)lEntryData[BRACKET_KEY]);
				lEntryData[DELTA_KEY] = 0;
				lEntryData[TIMESTAMP_KEY] = lEntryData[TIMESTAMP_KEY] = DateTime_Epoch.ToUnixTime(System.DateTime.UtcNow);
				PlayerPrefs.SetString(itemKey, MiniJSON.Json.Serialize(lEntryData));
				PlayerPrefs.Save();
			}
			else if((long)lEntryData[POSITION_KEY] != (long)oldData[POSITION_KEY])
			{
				if((long)lEntryData[BRACKET_KEY] != (long)oldData[BRACKET_KEY])
				{
					lEntryData[DELTA_KEY] = 0;
				}
				else if((long)lEntryData[POSITION_KEY] != (long)oldData[POSITION_KEY])
				{
					// The delta is old minus new, so a smaller rank number gives a positive delta:
					// moving from position 10 to 7 stores 3 and shows the positive colours and
					// rotation.
					lEntryData[DELTA_KEY] = ((long)oldData[POSITION_KEY]) - (long)lEntryData[POSITION_KEY];
					lEntryData[TIMESTAMP_KEY] = lEntryData[TIMESTAMP_KEY] = DateTime_Epoch.ToUnixTime(System.DateTime.UtcNow);
				}

				PlayerPrefs.SetString(itemKey, MiniJSON.Json.Serialize(lEntryData));
				PlayerPrefs.Save();
				ApplyVisualChanges(lEntryData);
			}
			else
			{
				// Nothing changed: redisplay the stored copy, so a recent delta keeps showing
				// until its timestamp passes CHANGE_TIMEOUT.
				ApplyVisualChanges(oldData);
			}

		}
	}

	private void ApplyBracketVisualChanges(long lOldBracket, long lNewBracket)
	{
		m_PositionDeltaLabel.gameObject.SetActive(false);
		m_BracketDeltaLabel.gameObject.SetActive(true);
		m_BracketDeltaLabel.SetLeague((int)lNewBracket);
		
		m_PositionDeltaIcon.gameObject.SetActive(true);

		for(int i = 0; i < m_HideableElements.Length; ++i)
		{
			m_HideableElements[i].SetActive(true);
		}

		// A lower bracket number takes the positive styling, for example a move from bracket 3 to
		// 2; this method is only called when the brackets differ.
		if(lNewBracket < lOldBracket)
		{	
			m_PositionDeltaIcon.color = m_PositiveIconColour;
			m_PositionDeltaIcon.transform.eulerAngles = new Vector3(0,0,m_PositiveIconRotation);
		}
		else
		{
			m_PositionDeltaIcon.color = m_NegativeIconColour;
			m_PositionDeltaIcon.transform.eulerAngles = new Vector3(0,0,m_NegativeIconRotation);
		}
	}
	private void ApplyVisualChanges(Dictionary<string, object> lEntryData)
	{		
		if(lEntryData!=null && lEntryData.ContainsKey(TIMESTAMP_KEY))
		{
			// Entries stored without a timestamp, such as a first sighting, skip this check; they
			// carry no delta either and are blanked below.
			if(DateTime_Epoch.ToUnixTime(System.DateTime.UtcNow) - (long)lEntryData[TIMESTAMP_KEY] > CHANGE_TIMEOUT)
			{
				lEntryData = null; //timout!
			}
		}

		// The league badge is shown only by ApplyBracketVisualChanges, on a league change.
		m_BracketDeltaLabel.gameObject.SetActive(false);

		if(lEntryData == null || !lEntryData.ContainsKey(DELTA_KEY) || ((long)lEntryData[DELTA_KEY] == 0))
		{
			//blank everything
			m_PositionDeltaIcon.gameObject.SetActive(false);
			m_PositionDeltaLabel.gameObject.SetActive(false);

			for(int i = 0; i < m_HideableElements.Length; ++i)
			{
				m_HideableElements[i].SetActive(false);
			}

			for(int i = 0; i < m_MoveableElements.Length; ++i)
			{
				// Only the blank path moves these, snapping each one to the locator's world
				// position.
				m_MoveableElements[i].transform.position = m_MoveableOffsetLocator.transform.position;
			}
		}
		else
		{
			m_PositionDeltaIcon.gameObject.SetActive(true);
			m_PositionDeltaLabel.gameObject.SetActive(true);

			for(int i = 0; i < m_HideableElements.Length; ++i)
			{
				m_HideableElements[i].SetActive(true);
			}

			m_PositionDeltaLabel.text = lEntryData[DELTA_KEY].ToString();

			
			// A nonzero delta that isn't positive takes the negative styling, because zero was
			// handled above.
			if((long)lEntryData[DELTA_KEY] > 0)
			{
				m_PositionDeltaIcon.color = m_PositiveIconColour;
				m_PositionDeltaLabel.color = m_PositiveLabelColour;
				m_PositionDeltaIcon.transform.eulerAngles = new Vector3(0,0,m_PositiveIconRotation);
			}
			else
			{
				m_PositionDeltaIcon.color = m_NegativeIconColour;
				m_PositionDeltaLabel.color = m_NegativeLabelColour;
				m_PositionDeltaIcon.transform.eulerAngles = new Vector3(0,0,m_NegativeIconRotation);
			}
		}
	}

	
	#endregion // Private Methods
}
