/*
 * Label showing a stored currency amount, read from the user setting that m_CurrencyName names,
 * with an optional animated count-up for increments.
 */
using UnityEngine;

public abstract class CurrencyContainerBase : MonoBehaviour
{
	#region properties
	[Header("-UI Connections-")]
	public UILabel 									m_coins;

	[Header("-Misc-")]
	public bool										m_updateValuesEveryFrame;
	#endregion
	//---------------------------
	#region private data
	private const float								CoinIncrementTime = 2.0f;

	private int 									_currentCoins = 0;
	private int 									_startCoins = 0;
	private int 									_coinsTarget = 0;
	private float 									_timeRemain = 0.0f;
	#endregion
	//---------------------------
	#region implementation
	protected abstract string m_CurrencyName { get; }

	public void OnEnable ()
	{
		UpdateValues ();
	}
	
	public void Update ()
	{
		// When this is set, the label is re-read from the setting every frame and any count-up is
		// ignored.
		if (m_updateValuesEveryFrame)
		{
			UpdateValues ();
			}
		else
		{
			if (_timeRemain > 0)
			{
				_timeRemain -= Time.deltaTime;
				_currentCoins = (int) (Mathf.Lerp(_startCoins, _coinsTarget, (CoinIncrementTime - _timeRemain) / CoinIncrementTime));
				m_coins.text = _currentCoins.ToString("n0");
				if (_timeRemain <= 0.0f)
				{
					_currentCoins = _coinsTarget;
					_timeRemain = 0;
				}
			}
		}
	}

	protected virtual void UpdateValues()
	{
		int lScratchInt = 0;
		User.Instance.GetSetting(m_CurrencyName, out lScratchInt);
		_currentCoins = lScratchInt;
		_coinsTarget = lScratchInt;
		m_coins.text = lScratchInt.ToString("n0");
	}
	
	/// <summary>
	/// Adds to the target and counts up from the amount currently shown over two seconds; for
	/// example, while showing 100, IncrementCoinCount(50) shows 125 after one second and 150 at the
	/// end.
	/// </summary>
	public void IncrementCoinCount(int i)
	{
		_timeRemain = CoinIncrementTime;
		_coinsTarget += i;
		_startCoins = _currentCoins;
	}

	abstract public void AddCoinsCallback ();
	#endregion
}
