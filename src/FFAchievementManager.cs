/*
 * Wraps Google Play Games sign-in, achievement progress and leaderboard scores behind Unity's
 * Social API, keyed by this game's achievement and leaderboard enums. SignIn checks Play Services
 * through a JNI call, activates the Play Games platform and starts authentication. OnAuthCB then
 * records the login state, saves it as the GameCenter user setting, loads achievements after a
 * short delay and fires the caller's callback once. Reporting and UI methods do nothing until
 * m_Loggedin is true, and they find platform IDs in the inspector-set m_Achievements and
 * m_Leaderboards arrays by linear search.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using FuzzNetClient.HugoTrollRace2;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class FFAchievementManager : SingletonMonoBehaviour<FFAchievementManager>
{
	[Serializable]
	public class FAchievement
	{
		public FFAchievement m_Type;

		public string m_ID = string.Empty;

		public int m_Count;

		/// <summary>
		/// Divisor applied to the current value when CompleteChallenge reports partial progress;
		/// see the formula there.
		/// </summary>
		public int m_CountScale = 1;
	}

	[Serializable]
	public class FLeaderboard
	{
		public LeaderboardOverride.LeaderboardType m_Type;

		public string m_ID = string.Empty;
	}

	public delegate void AchievmentCallback(bool lResult);

	/// <summary>
	/// Result codes of the Play Services availability check; only SUCCESS lets SignIn go on.
	/// </summary>
	private enum PlayGamesInstallState
	{
		INVALID_PLATFORM = -1,
		SUCCESS = 0,
		SERVICE_MISSING = 1,
		SERVICE_UPDATE_REQUIRED = 2,
		SERVICE_DISABLED = 3,
		SERVICE_INVALID = 9,
		SERVICE_UPDATING = 18
	}

	public FAchievement[] m_Achievements;

	public FLeaderboard[] m_Leaderboards;

	private bool m_Loggedin;

	private bool m_LoggingIn;

	private IAchievement[] m_AchievementList;

	private Dictionary<string, IScore[]> m_ScoreList;

	private AchievmentCallback m_Callback;

	public bool LoggedIn => m_Loggedin;

	public bool IsLoggingIn => m_LoggingIn;

	/// <summary>
	/// Returns false without invoking the callback when Play Services is not available; otherwise
	/// the callback is stored and fired later by OnAuthCB.
	/// </summary>
	public bool SignIn(AchievmentCallback lCallback)
	{
		if (playServicesInstallState() == PlayGamesInstallState.SUCCESS)
		{
			GooglePlayGames.PlayGamesPlatform.Activate();
		}
		else
		{
			return false;
		}
		m_Callback = lCallback;
		Social.localUser.Authenticate(OnAuthCB);
		m_LoggingIn = true;
		return true;
	}

	public void SignOut()
	{
		GooglePlayGames.PlayGamesPlatform.Instance.SignOut();
		m_Loggedin = (m_LoggingIn = false);
		SingletonMonoBehaviour<User>.Instance.SetSetting("GameCenter", false);
	}

	/// <summary>
	/// The stored callback is cleared after its call, so each SignIn gets at most one answer.
	/// </summary>
	private void OnAuthCB(bool lResult)
	{
		m_LoggingIn = false;
		SingletonMonoBehaviour<User>.Instance.SetSetting("GameCenter", lResult);
		m_Loggedin = lResult;
		if (m_Loggedin)
		{
			StartCoroutine(LoadAchievementsCoroutine());
		}
		if (m_Callback != null)
		{
			m_Callback(lResult);
			m_Callback = null;
		}
		DebugLog($"Got Login Response: {lResult}");
	}

	/// <summary>
	/// Waits 0.5 s of real time, then checks authentication up to three times 0.25 s apart; the
	/// third failed check ends the coroutine, so it gives up after about 1 s without loading.
	/// </summary>
	private IEnumerator LoadAchievementsCoroutine()
	{
		yield return new WaitForSecondsRealtime(0.5f);
		int lAttempts = 0;
		while (!Social.localUser.authenticated)
		{
			lAttempts++;
			if (lAttempts >= 3)
			{
				yield break;
			}
			yield return new WaitForSecondsRealtime(0.25f);
		}
		Social.LoadAchievements(OnLoadAC);
	}

	public void OnLoadAC(IAchievement[] achievements)
	{
		m_AchievementList = achievements;
		DebugLog($"Loaded Achievements: {achievements.Length}");
	}

	public void OnLoadLB(IScore[] lScoreList)
	{
		if (m_ScoreList == null)
		{
			m_ScoreList = new Dictionary<string, IScore[]>();
		}
		m_ScoreList.Add(m_Leaderboards[0].m_Type.ToString(), lScoreList);
	}

	/// <summary>
	/// Enum value 0 and _MAX are ignored; progress 100 marks the achievement complete.
	/// </summary>
	public void CompleteChallenge(FFAchievement lType)
	{
		if (m_Loggedin && lType != 0 && lType != FFAchievement._MAX)
		{
			FAchievement achievement = GetAchievement(lType);
			if (achievement != null)
			{
				Social.ReportProgress(achievement.m_ID, 100.0, OnUnlockAC);
			}
			else
			{
				Debug.LogError("[FFAchievementManager] Cannot find Achievement " + lType);
			}
		}
	}

	public void CompleteChallenge(FFAchievement lType, int lCurrent)
	{
		if (m_Loggedin && lType != 0 && lType != FFAchievement._MAX)
		{
			FAchievement achievement = GetAchievement(lType);
			if (achievement != null)
			{
				// Percent = 100 / m_Count * lCurrent / m_CountScale; for example m_Count 10,
				// m_CountScale 1 and lCurrent 4 give 40. m_Count must be nonzero for a finite
				// value.
				double progress = 100f / (float)achievement.m_Count * (float)lCurrent / (float)achievement.m_CountScale;
				Social.ReportProgress(achievement.m_ID, progress, OnUnlockAC);
			}
			else
			{
				Debug.LogError("[FFAchievementManager] Cannot find Achievement " + lType);
			}
		}
	}

	/// <summary>
	/// Needs m_AchievementList, which is set only once OnLoadAC has run.
	/// </summary>
	private IAchievement GetIAchievement(string lChallenge)
	{
		for (int i = 0; i < m_AchievementList.Length; i++)
		{
			if (m_AchievementList[i].id == lChallenge)
			{
				return m_AchievementList[i];
			}
		}
		return null;
	}

	private FAchievement GetAchievement(FFAchievement lType)
	{
		for (int i = 0; i < m_Achievements.Length; i++)
		{
			if (m_Achievements[i].m_Type == lType)
			{
				return m_Achievements[i];
			}
		}
		return null;
	}

	public void OnUnlockAC(bool lResult)
	{
		DebugLog($"OnUnlockAC {lResult}");
	}

	public void ShowAchievements()
	{
		if (m_Loggedin)
		{
			Social.ShowAchievementsUI();
		}
	}

	public void ShowLeaderboards()
	{
		if (m_Loggedin)
		{
			Social.ShowLeaderboardUI();
		}
	}

	public void UpdateLeaderboard(LeaderboardOverride.LeaderboardType lType, int lScore)
	{
		if (m_Loggedin)
		{
			FLeaderboard leaderboard = GetLeaderboard(lType);
			if (leaderboard != null)
			{
				Social.ReportScore(lScore, leaderboard.m_ID, OnUnlockAC);
			}
			else
			{
				Debug.LogError("Connot find Leaderboard " + lType);
			}
		}
	}

	private FLeaderboard GetLeaderboard(LeaderboardOverride.LeaderboardType lType)
	{
		for (int i = 0; i < m_Leaderboards.Length; i++)
		{
			if (m_Leaderboards[i].m_Type == lType)
			{
				return m_Leaderboards[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Falls back to the fixed label Guest when not signed in.
	/// </summary>
	public string GetName()
	{
		if (m_Loggedin)
		{
			return Social.localUser.userName;
		}
		return "Guest";
	}

	public string GetLeaderboardId(LeaderboardOverride.LeaderboardType lType)
	{
		for (int i = 0; i < m_Leaderboards.Length; i++)
		{
			if (m_Leaderboards[i].m_Type == lType)
			{
				return m_Leaderboards[i].m_ID;
			}
		}
		Debug.LogError("[Achievement]Could not find leaderboard with friendly name '" + lType.ToString() + "'.");
		return null;
	}

	public void DebugLog(string lLog)
	{
		MoonBug.Log($"[Achievment]{lLog}", false);
	}

	/// <summary>
	/// Asks Play Services for its availability code through JNI, passing the current Unity
	/// activity; the int is cast straight to the enum, so codes it does not name are simply treated
	/// as non-SUCCESS.
	/// </summary>
	private PlayGamesInstallState playServicesInstallState()
	{
		return (PlayGamesInstallState)new AndroidJavaClass("com.google.android.gms.common.GooglePlayServicesUtil").CallStatic<int>("isGooglePlayServicesAvailable", new object[1]
		{
			new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity")
		});
	}
}
