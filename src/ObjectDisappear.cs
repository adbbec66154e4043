/*
 * Plays a one-off fly-away-and-shrink effect, then hides its object, restores its position and
 * scale, and removes itself.
 */
using UnityEngine;

public class ObjectDisappear : MonoBehaviour
{
	private const float p_MaxTime = 0.25f;
	private float p_CurrentTime;
	Vector3 p_OriginalPosition				= Vector3.zero;
	Vector3 p_OriginalScale					= Vector3.one;
	Vector3 p_GoToPosition					= Vector3.zero;

	void OnEnable()
	{
		p_OriginalPosition	= transform.position;
		p_OriginalScale		= transform.localScale;
		// The target is 10 units up and 10 ahead in world space, e.g. a start of (0,0,5) ends at
		// (0,10,15).
		p_GoToPosition		= p_OriginalPosition + new Vector3( 0f, 10f, 10f );
    }

    void OnDisable()
	{
		gameObject.SetActive( false );
		transform.position	= p_OriginalPosition;
		transform.localScale	= p_OriginalScale;
		Destroy( this );
	}
	
	void Update()
	{
		p_CurrentTime += Time.deltaTime;
		float t	= Mathf.Clamp01( p_CurrentTime / p_MaxTime );

		transform.position	= Vector3.Lerp( p_OriginalPosition, p_GoToPosition, t );
		transform.localScale = Vector3.Lerp( Vector3.one, Vector3.zero, t );
		if (t >= 1f)
		{
			// Switching the component off runs OnDisable, which does the hiding and restoring.
			enabled = false;
		}
	}
}
