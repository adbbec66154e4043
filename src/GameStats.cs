/// <summary>
/// Lifetime statistics persisted through CachedInt, each under key "GameStat_" plus the enum name,
/// so renaming an entry abandons its stored value.
/// </summary>
public static class GameStats
{
	#region enums
	public enum eGameStat : ushort
	{
		TopRun,
		TotalDistance,
		TotalCoins,
		TotalGoals,
		TotalTargetsHit,
		TotalObstaclesDestroyed,
		TotalRunsCompleted,
		TotalPurchases,
		TotalMysteryBoxesCompleted,
		TotalHiddenRoutes,
		TotalEnemiesJumped,
		/// <summary>
		/// Count marker used to size the cache; keep it last.
		/// </summary>
		_MAX
	};

    #endregion
    private const string PP_KEY_GAME_STAT = "GameStat_{0}";

	#region public methods
	/// <summary>
	/// Get the value for a stat
	/// </summary>
	/// <returns>The get.</returns>
	/// <param name="lGameStat">Game stat.</param>
	public static int Get(eGameStat lGameStat)
	{
		return stats[(ushort)lGameStat].value;
	}
	
	/// <summary>
	/// Set the value for a stat, validating against current value
	/// </summary>
	/// <returns>The set.</returns>
	/// <param name="lGameStat">L game stat.</param>
	/// <param name="lValue">L value.</param>
	public static int Set(eGameStat lGameStat, int lValue)
	{
		if(Get(lGameStat) < lValue)
		{
			stats[(ushort)lGameStat].value = lValue;
		}
		
		return stats[(ushort)lGameStat].value;
	}
	
	/// <summary>
	/// Increment the value for a stat
	/// </summary>
	/// <returns>The increment.</returns>
	/// <param name="lGameStat">L game stat.</param>
	/// <param name="lAmount">L amount.</param>
	public static int Increment(eGameStat lGameStat, int lAmount)
	{
		if(lAmount > 0)
		{
		    stats[(ushort)lGameStat].value += lAmount;
		}
		return stats[(ushort)lGameStat].value;
	}
	#endregion

	#region private members
	static CachedInt[] m_Stats = null;
	static CachedInt[] stats
	{
		get
		{
			InitCache();
			return m_Stats;
		}
		set
		{
			InitCache();
			m_Stats = value;
		}
	}

	/// <summary>
	/// Built lazily on first access so every stat has its cache before any read or write.
	/// </summary>
	static void InitCache()
	{
	    if (m_Stats == null)
	    {
	        m_Stats = new CachedInt[(ushort) eGameStat._MAX];
            for (int i = 0; i < m_Stats.Length; i++)
            {
                eGameStat stat = (eGameStat)i;
                m_Stats[i] = new CachedInt(string.Format(PP_KEY_GAME_STAT, stat.ToString()), 0);
            }
	    }
	}
	#endregion
}
