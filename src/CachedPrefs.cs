/*
 * Wraps one bool or int setting kept on the User singleton in an obscured in-memory cache. The
 * value is read from User at most once, on first access, and written back only when a set changes
 * it. A missing setting falls back to the constructor default, and that default is cached but not
 * written to the User store.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class CachedBool
{
	private ObscuredBool?		m_Value			= null;
	private string		m_Key			;
	private ObscuredBool		m_Default		= false;

	#region Constructor
	public CachedBool(string lKey, bool lDefault)
	{
		m_Key						= lKey;
		m_Default					= lDefault;
	}

	public bool	value
	{
		get { return Get(); }
		set { Set(value); }
	}
	#endregion Constructor
	#region Methods
	private bool	Get()
	{	
		// m_Value stays null until the first Get or Set, so after either call the User store is no
		// longer read.
		if(m_Value == null)
		{
			bool lValue				= false;
			if(!SingletonMonoBehaviour<User>.Instance.GetSetting(m_Key, out lValue))
				lValue				= m_Default;
			m_Value					= (ObscuredBool)lValue;
		}
		
		return m_Value.Value;
	}
	
	private void	Set(bool lValue)
	{
		// A set that matches the cached value skips the store write, but the first Set on a fresh
		// instance always writes, even when the value matches what User already holds.
		if(m_Value == null || (bool)m_Value.Value != lValue)
		{
			m_Value				= (ObscuredBool)lValue;
			SingletonMonoBehaviour<User>.Instance.SetSetting(m_Key, (bool)m_Value.Value);
		}
	}
	#endregion Methods
}

public class CachedInt
{
	private ObscuredInt?		m_Value			= null;
	private string		m_Key			;
	private ObscuredInt		m_Default		= 0;
	
	#region Constructor
	public CachedInt(string lKey, int lDefault)
	{
		m_Key						= lKey;
		m_Default					= lDefault;
	}
	
	public int	value
	{
		get { return Get(); }
		set { Set(value); }
	}
	#endregion Constructor
	#region Methods
	private int	Get()
	{	
		if(m_Value == null)
		{
			int lValue				= 0;
			if(!SingletonMonoBehaviour<User>.Instance.GetSetting(m_Key, out lValue))
				lValue				= m_Default;
			m_Value					= (ObscuredInt)lValue;
		}
		
		return m_Value.Value;
	}
	
	private void	Set(int lValue)
	{
		// Same rule as CachedBool.Set: write only on the first set or on an actual change.
		if(m_Value == null || (int)m_Value.Value != lValue)
		{
			m_Value				= (ObscuredInt)lValue;
			SingletonMonoBehaviour<User>.Instance.SetSetting(m_Key, (int)m_Value.Value);
		}
	}
	#endregion Methods
}
