using UnityEngine;

/// <summary>
/// Turns the first touch (or the mouse) into swipes and taps for the runner. A swipe counts as
/// soon as the touch has moved m_MinSwipeDistance pixels, along its longer axis; a touch that ends
/// without one is a tap. Nothing is read while SwipeActive is off or the input is not in game.
/// </summary>
public class SwipeInterpreter : SingletonMonoBehaviour<SwipeInterpreter>
{
	public enum eSwipe
	{
		None = 0,
		Left,
		Right,
		Up,
		Down,
		Tap
	}

	public float m_MinSwipeDistance = 40.0f;

	private InputController m_InputController = new InputController();
	private bool m_SwipeActive;
	private bool m_Tracking;
	private bool m_Swiped;
	private Vector2 m_StartPosition;
	private eSwipe m_Swipe = eSwipe.None;

	public InputController InputController { get { return m_InputController; } }

	public bool SwipeActive
	{
		get { return m_SwipeActive; }
		set
		{
			m_SwipeActive = value;
			if (!value)
				Reset();
		}
	}

	/// <summary>
	/// Forgets the touch in progress and any swipe not yet taken.
	/// </summary>
	public void Reset()
	{
		m_Tracking = false;
		m_Swiped = false;
		m_Swipe = eSwipe.None;
	}

	/// <summary>
	/// Returns the last swipe or tap and clears it.
	/// </summary>
	public eSwipe TakeSwipe()
	{
		eSwipe lSwipe = m_Swipe;
		m_Swipe = eSwipe.None;
		return lSwipe;
	}

	void Update()
	{
		if (!m_SwipeActive || m_InputController.CurrentState != InputController.State.InGame)
			return;

		if (Input.touchCount > 0)
		{
			Touch lTouch = Input.GetTouch(0);
			switch (lTouch.phase)
			{
			case TouchPhase.Began:
				Begin(lTouch.position);
				break;
			case TouchPhase.Moved:
			case TouchPhase.Stationary:
				Move(lTouch.position);
				break;
			default:
				End(lTouch.position);
				break;
			}
		}
		else if (Input.GetMouseButtonDown(0))
			Begin(Input.mousePosition);
		else if (Input.GetMouseButton(0))
			Move(Input.mousePosition);
		else if (Input.GetMouseButtonUp(0))
			End(Input.mousePosition);
	}

	void Begin(Vector2 pPosition)
	{
		m_Tracking = true;
		m_Swiped = false;
		m_StartPosition = pPosition;
	}

	void Move(Vector2 pPosition)
	{
		if (!m_Tracking || m_Swiped)
			return;

		Vector2 lDelta = pPosition - m_StartPosition;
		if (lDelta.magnitude < m_MinSwipeDistance)
			return;

		m_Swiped = true;
		if (Mathf.Abs(lDelta.x) > Mathf.Abs(lDelta.y))
			m_Swipe = lDelta.x < 0 ? eSwipe.Left : eSwipe.Right;
		else
			m_Swipe = lDelta.y < 0 ? eSwipe.Down : eSwipe.Up;
	}

	void End(Vector2 pPosition)
	{
		if (!m_Tracking)
			return;

		Move(pPosition);
		if (!m_Swiped)
			m_Swipe = eSwipe.Tap;
		m_Tracking = false;
	}
}
