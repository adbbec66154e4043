using UnityEngine;

/// <summary>
/// Stays a fixed height above and distance from the interpolated lane position, on the lane's
/// heading turned by m_YRoataionOffset (0 ahead of the runner, 180 behind), and aims at the
/// runner's transform.
/// </summary>
public class CameraBehaviourFollowTrack : CameraBehaviour
{
    [Range(-180.0f, 180.0f)]
    public float m_YRoataionOffset;
    public float m_Height = 1.0f;
    public float m_Distance = 3.0f;

    private Vector3 m_tVector3 = Vector3.zero;
    private Vector3 m_tDelta = Vector3.zero;
    private Vector3 m_tLaneOrientation = Vector3.zero;


    public override void InternalUpdate()
    {
        //calculate rotation delta vector
        m_tLaneOrientation = SingletonMonoBehaviour<PlayerController>.Instance.InterpolatedLaneOrientation.eulerAngles;
        m_tDelta = Quaternion.Euler(m_tLaneOrientation.x,
                                    m_tLaneOrientation.y + m_YRoataionOffset,
                                    0f) * -Vector3.forward;

		// maintain camera height behind hugo
		position = SingletonMonoBehaviour<PlayerController>.Instance.InterpolatedLanePosition;
		
		   //calculate new position
        m_tVector3 = Vector3.zero;
        m_tVector3.y = m_Height;
        position += m_tVector3 - m_tDelta * (m_Distance);
				
		// The transform is set here so LookAt can work out the orientation, and that orientation
		// is then read back into rotation.
		m_Transform.position = position;
				
		m_Transform.LookAt(SingletonMonoBehaviour<PlayerController>.Instance.m_HugoTransform);

		//tell global context
		rotation = m_Transform.rotation;
    }

    public override void Reset()
    {
        base.Reset();

        if (controller != null && controller.focusTransform)
        {
            // The reset pose uses identity here, because the rotation is recomputed by LookAt on
            // every update.
            rotation = Quaternion.identity;
            position = Vector3.zero;
        }
    }

    public override void BeginUse()
    {
        base.BeginUse();
    }
}
