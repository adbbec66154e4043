/*
 * Waits a delay, toggles the target on and off a set number of times at a fixed interval, then
 * repeats, using one timer and a two-state machine.
 */
using UnityEngine;

public class GenericFlicker : MonoBehaviour
{
	public float _flickerDelayTime;
	public float _flickerToggleTime;
	public int _flickerToggleCount;
	public GameObject _target;
	
	private enum STATE
	{
		DELAY,		
		FLICKER,
	}
	
	private float _timer;
	private int _flickerCounter;
	private STATE _state;

	void Start()
	{
		_state = STATE.DELAY;
		_timer = 0;
	}
	
	void Update()
	{
		_timer += Time.deltaTime;

		if( _state == STATE.DELAY )
		{
			if( _timer >= _flickerDelayTime )
			{
				_state = STATE.FLICKER;
				_flickerCounter = 0;
				// Presetting the timer to the interval makes the first toggle happen on the next
				// frame instead of after a full interval.
				_timer = _flickerToggleTime;
			}
		}
		else
		{
			if( _state == STATE.FLICKER )
			{			
				if( _timer > _flickerToggleTime )
				{
					_target.SetActive( !_target.activeInHierarchy );
					if( ++_flickerCounter >= _flickerToggleCount )
					{
						_state = STATE.DELAY;
						_flickerCounter = 0;
						_timer = 0;
					}
					else
					{
						_timer = 0;
					}
				}
			}
		}
	}
}
