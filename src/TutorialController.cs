/*
 * Keeps one lock per eTutorialLock member, each saved as a LOCKED, UNLOCKED or NOTIFIED state, and
 * decides when features open. A plain lock opens once total goals reach its level. A sequential
 * lock (one given an order) waits until every lower-ordered sequential lock is NOTIFIED, then
 * needs its level in goals earned since the last notification. The lock array is built on first
 * access, and levels and orders are pulled from HTR2GlobalConfig until it reports success. Callers
 * check IsLockActive, then call SetAsNotified, which resets the goal baseline and fires the
 * registered callbacks.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using FuzzNet;

public class TutorialController
{
	public delegate void OnSequentailUnlocked();

	//-------------------------------------------------------------------------
	public enum eLockState
	{
		/// <summary>
		/// These values are stored as ints, so renumbering them changes the meaning of saved
		/// states.
		/// </summary>
		LOCKED = 0,
		UNLOCKED = 1,
		NOTIFIED = 2	
	};

	//-------------------------------------------------------------------------
	[System.Serializable]
	public enum eTutorialLock
	{
		/// <summary>
		/// Members index the lock array, which holds _MAX entries; _NONE and _MAX themselves have
		/// no slot.
		/// </summary>
		_NONE = -1,
		ScreenStore,
		ScreenTeams,
		ScreenOutfits,
		ScreenRateMe,
		VideoSaveMe,
		VideoMainMenu,
		InterstitialMainMenu,
		PickupMysteryBox,
		TeamsCreate,
		//----------------
		_MAX
	}

	//-------------------------------------------------------------------------
	public class TutorialLock
	{
		const string METRIC_EVENT_KEY = "TutorialLocks";

		//---------------------------------------------------------------------
		private eTutorialLock m_LockType = eTutorialLock._NONE;
		private CachedInt m_LockState;
		private int m_LockLevel;
		private int m_LockOrder = -1;

		//---------------------------------------------------------------------
		public TutorialLock(eTutorialLock lLockType)
		{
			m_LockType = lLockType;
			// The state is stored under a key built from the member name, so renaming a member
			// starts it over as LOCKED.
			m_LockState = new CachedInt("TutorialLockState_"+ m_LockType.ToString(),(int)eLockState.LOCKED);
			m_LockLevel = 0;
			m_LockOrder = -1;
		}

		//---------------------------------------------------------------------
		public eTutorialLock lockType
		{
			get { return m_LockType; }
		}

		//---------------------------------------------------------------------
		public int lockLevel
		{
			get { return m_LockLevel; }
			set { m_LockLevel = value; }
		}

		//---------------------------------------------------------------------
		public int lockOrder
		{
			get { return m_LockOrder; }
			set { m_LockOrder = value; }
		}

		//---------------------------------------------------------------------
		public bool notified
		{
			// Plain locks always count as notified, while sequential ones count only when
			// NOTIFIED. Assigning only ever moves a sequential lock from UNLOCKED to NOTIFIED.
			get { return sequential == false || lockState == eLockState.NOTIFIED; }
			set { if (sequential && lockState == eLockState.UNLOCKED) { SetLockState(eLockState.NOTIFIED); } }
		}

		//---------------------------------------------------------------------
		public bool sequential
		{
			get { return m_LockOrder >= 0; }
		}

		//---------------------------------------------------------------------
		public eLockState lockState
		{
			get { return (eLockState)m_LockState.value; }
		}

		//---------------------------------------------------------------------
		public int finalLockLevel
		{
			// For sequential locks this is the goals still needed: with level 50, baseline 200 and
			// 230 total goals, 20 remain. Until FTUX.Level reaches Done the offset is 0 and the
			// full level is returned.
			get { return sequential ? m_LockLevel - GetSequentialOffset() : m_LockLevel; }
		}

		//---------------------------------------------------------------------
		public bool IsLocked(out bool lHasSequentialLock)
		{
			lHasSequentialLock = false;

			// Only LOCKED is re-evaluated; an unlocked lock never relocks here.
			if (lockState != eLockState.LOCKED)
			{
				return false;
			}

			if (sequential)
			{
				// A lower-ordered sequential lock not yet NOTIFIED keeps this one locked whatever
				// the goal count. Otherwise a sequential lock that still owes goals falls through
				// and stays locked.
				if (HasSequentialLock(this))
				{
					lHasSequentialLock = true;
					return true;
				}
				else if (finalLockLevel <= 0)
				{
					SetLockState(eLockState.UNLOCKED);
					return false;
				}
			}
			else if (GameStats.Get(GameStats.eGameStat.TotalGoals) >= lockLevel)
			{
				SetLockState(eLockState.UNLOCKED);
				return false;
			}

			return true;
		}

		//---------------------------------------------------------------------
		public void ForceUnlocked()
		{
			if (sequential)
			{
				SetLockState(eLockState.NOTIFIED);
			}
			else
			{
				SetLockState(eLockState.UNLOCKED);
			}
		}

		//---------------------------------------------------------------------
		private void SetLockState(eLockState lLockState)
		{
			int lockState = (int)lLockState;

			// Writing and logging only on change keeps repeated checks from logging duplicate
			// metrics.
			if (m_LockState.value != lockState)
			{
				m_LockState.value = lockState;

				Dictionary<string, string> lEventParams = new Dictionary<string, string>();
				lEventParams.Add(m_LockType.ToString(), lLockState.ToString()); 

				MetricsManager.LogEventWithParameters(METRIC_EVENT_KEY, lEventParams);
			}
		}
		//---------------------------------------------------------------------
	};

	//-------------------------------------------------------------------------
	private static OnSequentailUnlocked m_SequentailUnlockedCallback = null;
	private static CachedInt m_SequentialUnlockContribution = new CachedInt("SequentialUnlockContribution", 0);

	//-------------------------------------------------------------------------
	private static TutorialLock[] m_TutorialLocks = null;
	private static bool m_LoadedLockValues = false;
	private static bool m_LoadedOrderValues = false;

	//-------------------------------------------------------------------------
	private static TutorialLock[] tutorialLocks
	{
		get { CacheTutorialLocks(); return m_TutorialLocks;	}
		set { CacheTutorialLocks();	m_TutorialLocks = value; }
	}

	//-------------------------------------------------------------------------
	private static void CacheTutorialLocks()
	{
		if (m_TutorialLocks == null)
		{
			m_TutorialLocks = new TutorialLock[(int)eTutorialLock._MAX];

			for (int i = 0; i < m_TutorialLocks.Length; i++)
			{
				m_TutorialLocks[i] = new TutorialLock((eTutorialLock)i);
			}
		}

		// Each flag stays false until the config call succeeds, so loading is retried on every
		// access, including while the config instance is missing.
		if (!m_LoadedLockValues && HTR2GlobalConfig.Instance != null)
		{
			m_LoadedLockValues = HTR2GlobalConfig.Instance.TutorialLockValues(m_TutorialLocks);
		}

		if (!m_LoadedOrderValues && HTR2GlobalConfig.Instance != null)
		{
			m_LoadedOrderValues = HTR2GlobalConfig.Instance.SequentialLockOrder(m_TutorialLocks);
		}
	}

	//-------------------------------------------------------------------------
	private static int GetSequentialOffset()
	{
		if (FTUX.Level != FTUX.Stage.Done)
		{
			return 0;
		}

		int lTotalGoals = GameStats.Get(GameStats.eGameStat.TotalGoals);

		// Counts the goals earned since the last notification or sequential force unlock.
		return lTotalGoals - m_SequentialUnlockContribution.value;
	}

    //-------------------------------------------------------------------------
    private static bool HasSequentialLock(TutorialLock lTutorialLock)
	{
		if (lTutorialLock != null && lTutorialLock.sequential == true)
		{
			TutorialLock[] locks = tutorialLocks;
			TutorialLock cTutorialLock = null;

			for (int i = 0; i < locks.Length; i++)
			{
				cTutorialLock = locks[i];

				// Locks with equal order do not block each other, and plain locks never block.
				if (cTutorialLock != lTutorialLock 
				    && cTutorialLock.sequential == true
				    && cTutorialLock.lockOrder < lTutorialLock.lockOrder
				    && locks[i].lockState != eLockState.NOTIFIED)
				{
					return true;
				}
			}
		}

		return false;
	}

	//-------------------------------------------------------------------------
	private static bool IgnoreNotification(eTutorialLock lTutorialLock)
	{
		bool bInTeam = true;

		switch (lTutorialLock)
		{
			case eTutorialLock.TeamsCreate:
			{
				// TeamsCreate counts as already seen for a player who is in a team.
				return SingletonMonoBehaviour<TeamManager>.Instance != null && SingletonMonoBehaviour<TeamManager>.Instance.isInTeam() == bInTeam;
			}
		}

		return false;
	}

	//-------------------------------------------------------------------------
	public static bool IsLockActive(eTutorialLock lTutorialLock)
	{
		bool  lHasSequentialLock = false;
		bool lNotified = true;
		int lRequiredLevel = 0;

		return IsLockActive(lTutorialLock, out lHasSequentialLock, out lNotified, out lRequiredLevel);
	}

	//-------------------------------------------------------------------------
	public static bool IsLockActive(eTutorialLock lTutorialLock, out bool lHasSequentialLock, out bool lNotified, out int lRequiredLevel)
	{
		TutorialLock lockHack = tutorialLocks[(int)lTutorialLock];

		bool lLocked = lockHack.IsLocked(out lHasSequentialLock);

		// An ignored lock is marked notified as soon as it opens, which lets later sequential
		// locks proceed.
		if(!lLocked && IgnoreNotification(lTutorialLock))
		{
			SetAsNotified(lTutorialLock);
		}

		lNotified = lockHack.notified;
		lRequiredLevel = lockHack.finalLockLevel;

		return lLocked;
	}

	//-------------------------------------------------------------------------
	public static void SetAsNotified(eTutorialLock lTutorialLock)
	{
		TutorialLock lockHack = tutorialLocks[(int)lTutorialLock];

		// Resetting the baseline to the current goals means the next sequential lock needs its
		// full level in new goals.
		if (!lockHack.notified)
		{
			lockHack.notified = true;

			m_SequentialUnlockContribution.value = GameStats.Get(GameStats.eGameStat.TotalGoals);

			if (m_SequentailUnlockedCallback != null)
			{
				m_SequentailUnlockedCallback();
			}
		}
	}

	//-------------------------------------------------------------------------
	public static void ForceUnlock(eTutorialLock lTutorialLock)
	{
		TutorialLock lLock = tutorialLocks[(int)lTutorialLock];

		if (lLock.lockState == eLockState.LOCKED)
		{
			// A sequential lock at the head of the queue is marked NOTIFIED with a baseline reset
			// and callback, as SetAsNotified does. Any other lock changes state without either.
			if (lLock.sequential == true && lLock.lockState != eLockState.NOTIFIED && HasSequentialLock(lLock) == false)
			{
				lLock.ForceUnlocked();

				m_SequentialUnlockContribution.value = GameStats.Get(GameStats.eGameStat.TotalGoals);

				if (m_SequentailUnlockedCallback != null)
				{
					m_SequentailUnlockedCallback();
				}
			}
			else
			{
				lLock.ForceUnlocked();
			}
		}
	}

	//-------------------------------------------------------------------------
	public static void RegisterSequentailUnlockedCallback(OnSequentailUnlocked lCallback)
	{
		if (lCallback != null)
		{
			// Callbacks are combined into one multicast delegate; null is ignored.
			m_SequentailUnlockedCallback += lCallback;
		}
	}

	//-------------------------------------------------------------------------
	public static void DeregisterSequentailUnlockedCallback(OnSequentailUnlocked lCallback)
	{
		if (lCallback != null)
		{
			m_SequentailUnlockedCallback -= lCallback;
		}
	}

	//-------------------------------------------------------------------------
	public static void ForceUnlockAll()
	{
		// Locks are visited in enum order, not lockOrder. A sequential lock whose earlier peers
		// are still LOCKED at that point is therefore forced without the callback.
		for (int i = 0; i < tutorialLocks.Length; i++)
		{
			ForceUnlock(tutorialLocks[i].lockType);
		}
	}
};
