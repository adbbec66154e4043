/*
 * Each frame, sets the object's local height from a curve; if a second curve is set, it also spins
 * the object about Y, reading that curve as fractions of a full turn. Time restarts whenever the
 * object is enabled.
 */
using UnityEngine;

public class PickupBob : MonoBehaviour
{
    public AnimationCurve m_YAxisCurve;
    public AnimationCurve m_YRotCurve;

    /// <summary>
    /// x and z are never written, so the local position stays on the vertical axis.
    /// </summary>
    Vector3 _scratchPos;
    float _animTime;

	Transform m_Transform;

	void Awake ()
	{
		m_Transform = transform;
	}

	public void OnEnable () {
		_animTime = 0;
	}
	
	void Update ()
	{
		_animTime += Time.deltaTime;

		_scratchPos.y = m_YAxisCurve.Evaluate(_animTime);
		m_Transform.localPosition = _scratchPos;
		
		if (m_YRotCurve != null)
		{
			m_Transform.localRotation = Quaternion.Euler(0f, m_YRotCurve.Evaluate(_animTime) * 360, 0f);
		}
	}
}
