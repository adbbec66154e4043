/*
 * Drives the camera from a scene transform's rotation and position plus an offset, and can blend
 * to a new transform over a given time. NewCameraPositon either snaps to the target or stores it
 * as pending. Each update then counts the pending time down in unscaled seconds and interpolates
 * with the m_Tween curve. Once the time runs out, the pending target becomes the current one.
 */
using UnityEngine;

public class CameraBehaviourFollowCutscene : CameraBehaviour
{
    public float m_CameraMovementSpeed = 1.0f;
    public Transform m_CameraTransform;
    public Vector3 m_Offset = Vector3.zero;
    private Vector3 m_NewOffset = Vector3.zero;

    public AnimationCurve m_Tween;
    private Transform m_NewCameraTransform;
    private float m_NewCameraTime;
    private float m_NewCameraTimeDelta;

    public override void InternalUpdate()
    {
        if (m_CameraTransform != null)
        {
            if (m_NewCameraTransform != null)
            {
                // move towards target camera transform via blend
                m_NewCameraTime -= Time.unscaledDeltaTime;

                if (m_NewCameraTime <= 0f)
                {
                    // swap cameras
                    m_CameraTransform = m_NewCameraTransform;
                    m_Offset = m_NewOffset;
                    m_NewCameraTransform = null;
                    rotation = m_CameraTransform.rotation;
                    position = m_CameraTransform.position + m_Offset ;
                }
                else
                {
                    // t rises from 0 to 1 over the blend; with lTime 2 and 1.5 seconds left, t is
                    // 1 - 1.5 * 0.5 = 0.25.
                    float t = 1f - m_NewCameraTime * m_NewCameraTimeDelta;
                    rotation =      Quaternion.Slerp(m_CameraTransform.rotation,    m_NewCameraTransform.rotation, m_Tween.Evaluate(t));
                    // Slerp treats the positions as vectors from the world origin, so the path can
                    // arc rather than run straight.
                    position =      Vector3.Slerp(   m_CameraTransform.position + m_Offset,  m_NewCameraTransform.position + m_NewOffset, m_Tween.Evaluate(t));
                }

                // still apply shake whilst blending
                DoShake(true);
            }
            else
            {
                rotation = m_CameraTransform.rotation;
                position = m_CameraTransform.position + m_Offset;

                DoShake(false);
            }
        }
    }

    public override void Reset()
    {
        base.Reset();

        m_NewCameraTransform = null;
        m_NewOffset = Vector3.zero;
    }

    public void NewCameraPositon( Transform lPos, Vector3 lOffset, float lTime)
    {
        if( lPos != null )
        {
            // Very short times snap instead of blending, which also keeps 1 / lTime away from zero
            // or tiny divisors.
            if ((m_CameraTransform == null) || (lTime <= 0.01f))
            {
                // no current camera, jump to position
                m_CameraTransform = lPos;
                m_Offset = lOffset;
            }
            else
            {
                // blend to new camera
                m_NewCameraTime = lTime;
                m_NewCameraTimeDelta = 1.0f / lTime;
                m_NewCameraTransform = lPos;
                m_NewOffset = lOffset;
            }
        }
    }
}
