/*
 * Places the camera ahead of the player on the lane, turned 180 degrees to look back at them, with
 * configurable offsets, distance, pitch and roll. Each update reads the player's interpolated lane
 * orientation and floor position. It sets the rotation first, then the position, and m_SwitchLanes
 * chooses how that position is rotated around the floor position.
 */
using UnityEngine;

public class CameraBehaviourFollowBoss : CameraBehaviour
{
    public float xOffset = 0.0f;
    public float yOffset = 0.0f;
    public float zOffset = 0.0f;
    public float distance = 0.0f;

    [Range(-180.0f, 180.0f)]
    public float pitch;

    [Range(-180.0f, 180.0f)]
    public float roll;

    [Range(-180.0f, 180.0f)]
    public float m_YRoataionOffset;

    public bool m_SwitchLanes;

    private Vector3 m_tVector3 = Vector3.zero;
    private Vector3 m_tDelta = Vector3.zero;
    private Vector3 m_tLaneOrientation = Vector3.zero;
    private Vector3 m_tScrtchVector = Vector3.zero;


    public override void InternalUpdate()
    {
        //calculate rotation delta vector
        m_tLaneOrientation = SingletonMonoBehaviour<PlayerController>.Instance.InterpolatedLaneOrientation.eulerAngles;
        // Unit vector pointing backward along the lane, so subtracting it times distance moves the
        // camera forward of the player.
        m_tDelta = Quaternion.Euler(m_tLaneOrientation.x,
                                    m_tLaneOrientation.y,
                                    0f) * -Vector3.forward;

        //update y rotation
         m_tVector3.y = m_tLaneOrientation.y + 180f +  m_YRoataionOffset;

        //update x rotation 
        m_tVector3.x = -m_tLaneOrientation.x + pitch;


        m_tVector3.z = roll;

        //apply rotation to camera
        rotation.eulerAngles = m_tVector3;

         m_tVector3 = Vector3.zero;

        m_tVector3.x = xOffset;
        m_tVector3.y = yOffset;
        m_tVector3.z = zOffset;


        if (m_SwitchLanes)
        {
            // The floor position is subtracted and added back so the rotation below pivots around
            // the player rather than the world origin; the angles used are the xOffset, yOffset
            // and zOffset values.
            position = SingletonMonoBehaviour<PlayerController>.Instance.FloorPosition + m_tVector3 - m_tDelta * distance;

            position -= SingletonMonoBehaviour<PlayerController>.Instance.FloorPosition;

            position = Quaternion.Euler(m_tVector3) * position;

            position += SingletonMonoBehaviour<PlayerController>.Instance.FloorPosition;
        }
        else
        {
            // Same pivot pattern, but the turn is m_YRoataionOffset about the vertical axis only;
            // for example 90 swings the camera a quarter turn around the player.
            position = m_tScrtchVector = SingletonMonoBehaviour<PlayerController>.Instance.FloorPosition;

            position +=  m_tVector3 - m_tDelta * distance;

            m_tVector3 = Vector3.zero;

            m_tVector3.y = m_YRoataionOffset;

            position -= m_tScrtchVector;

            position = Quaternion.Euler(m_tVector3) * position;

            position += m_tScrtchVector;

        }


   }

    public override void Reset()
    {
        base.Reset();

        if (controller != null && controller.focusTransform)
        {
            rotation = controller.focusTransform.localRotation * Quaternion.Euler(pitch, 0f, 0f);
            position = Vector3.zero;
        }
    }

    public override void BeginUse()
    {
        base.BeginUse();
    }
}
