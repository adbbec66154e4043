using UnityEngine;

/// <summary>
/// Says who the player's touches are for. SwipeInterpreter reads swipes only while the state is
/// InGame.
/// </summary>
public class InputController
{
	public enum State
	{
		None = 0,
		InGame
	}

	private State m_State = State.InGame;

	public State CurrentState { get { return m_State; } }

	/// <summary>
	/// Turns a state on, or off when it is the current one.
	/// </summary>
	public void SetState(State pState, bool pActive)
	{
		if (pActive)
			m_State = pState;
		else if (m_State == pState)
			m_State = State.None;
	}

	/// <summary>
	/// Back to the start of a run: touches go to the game.
	/// </summary>
	public void Reset()
	{
		m_State = State.InGame;
	}
}
