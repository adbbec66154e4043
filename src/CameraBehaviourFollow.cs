using UnityEngine;

/// <summary>
/// Places the camera behind the runner along the interpolated lane orientation, with yaw and
/// sideways position bent by the player's lane position.
/// </summary>
public class CameraBehaviourFollow : CameraBehaviour
{
    public float height = 1.0f;
    public float distance = 3.0f;
    [Range(-180.0f, 180.0f)]
    public float pitch;
    [Range(-180.0f, 180.0f)]
    public float m_YRoataionOffset;
	
    [Range(-10.0f, 10.0f)]
	public float m_FocusOffset;

    public bool m_StaticHeight;
    public AnimationCurve m_LaneRotationCurve;
    public float m_LaneRotation;
    public AnimationCurve m_LaneDistanceCurve;

    private Vector3 m_tVector3 = Vector3.zero;
    private Vector3 m_tDelta = Vector3.zero;
    private Vector3 m_tLaneOrientation = Vector3.zero;

    public override void InternalUpdate()
    {
        base.InternalUpdate();

        //calculate rotation delta vector
        m_tLaneOrientation = SingletonMonoBehaviour<PlayerController>.Instance.InterpolatedLaneOrientation.eulerAngles;
        // Unit vector pointing forward along the lane; the camera is pulled back along it by
        // distance times the controller's aspect scale.
        m_tDelta = Quaternion.Euler(m_tLaneOrientation.x,
                                    m_tLaneOrientation.y + m_YRoataionOffset,
                                    0f) * Vector3.forward;

        // player lane position
        float lLaneIndex = SingletonMonoBehaviour<PlayerController>.Instance.FloorPosition.x;

        //update y rotation depending on player lane position and lane rotation settings
        if (lLaneIndex < 0f)
            m_tVector3.y = m_tLaneOrientation.y + m_YRoataionOffset + -m_LaneRotationCurve.Evaluate(Mathf.Abs(lLaneIndex)) * m_LaneRotation;
        else
            m_tVector3.y = m_tLaneOrientation.y + m_YRoataionOffset +  m_LaneRotationCurve.Evaluate(lLaneIndex)            * m_LaneRotation;

        //update x rotation
        m_tVector3.x = -m_tLaneOrientation.x + pitch;

        // no roll
        m_tVector3.z = 0f;

        //apply rotation to camera
        rotation.eulerAngles = m_tVector3;

        //calculate position
        m_tVector3 = Vector3.zero;
        // Height starts the offset; in the non-static branch the floor position is then added to
        // it.
        m_tVector3.y = height;

        //if we don't use static height
        if (!m_StaticHeight)
        {
            //sum floor position
            m_tVector3 += SingletonMonoBehaviour<PlayerController>.Instance.FloorPosition;

            //if player is in left lane we evaluate distance curve on his inverse x value and multiply the result by negative 1
            if (lLaneIndex < 0f)
                m_tVector3.x = -m_LaneDistanceCurve.Evaluate(Mathf.Abs(lLaneIndex));

            //if player is in right or middle lane, we evaluate the distance curve and simply assign the value on the x axis
            else
                m_tVector3.x = m_LaneDistanceCurve.Evaluate(lLaneIndex);


            //apply position
            position = m_tVector3 - m_tDelta * (distance * controller.AspectScale);

			// Shifts the camera along the lane direction without the yaw offset, so m_FocusOffset
			// moves it along the track rather than along the rotated view.
			position += Quaternion.Euler(m_tLaneOrientation.x,
										m_tLaneOrientation.y,
										0f) * (Vector3.forward * m_FocusOffset);

        }
        //if we use static height
        else
        {
            //apply position
            position = SingletonMonoBehaviour<PlayerController>.Instance.InterpolatedLanePosition + m_tVector3 - m_tDelta * (distance * controller.AspectScale);
        }

        // Shake is applied only after the final position is known, because it offsets that
        // position.
        DoShake(false);
    }

    public override void Reset()
    {
        base.Reset();

        if (controller != null && controller.focusTransform)
        {
            // The reset pose takes the focus rotation plus this behaviour's pitch, with the
            // position at the origin.
            rotation = controller.focusTransform.localRotation * Quaternion.Euler(pitch, 0f, 0f);
            position = Vector3.zero;
        }
    }

    public override void BeginUse()
    {
        base.BeginUse();
    }
}
