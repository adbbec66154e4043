/*
 * Orbits the camera around the controller's focus transform at m_Speed degrees per second,
 * m_Height above it and m_Distance out. The camera looks at a point m_CarHeight above the focus,
 * and Reset and BeginUse both restart the orbit at m_StartAngle.
 */
using UnityEngine;

public class CameraBehaviourPanAround : CameraBehaviour
{
    protected float angle;
    public float m_StartAngle = 0.0f;

    public float m_Speed = 1f;
    public float m_Height = 1.0f;
    public float m_Distance = 3.0f;
    public float m_CarHeight = 1.0f;

    private Vector3 m_HeightVector = Vector3.zero;
    private Vector3 m_CarHeightVector = Vector3.zero;
    private Vector3 m_OffestVector = Vector3.zero;

    private float ml_Rad;



    public override void InternalUpdate()
    {
        // pan around focus object
        if (inUse && controller != null && controller.focusTransform != null)
        {
            // The angle is never wrapped; cosine and sine accept any value.
            angle += Time.deltaTime * m_Speed;
            ml_Rad = angle * Mathf.PI / 180f;
            m_HeightVector.y =  m_Height;
            m_CarHeightVector.y = m_CarHeight;
            // The circle lies in the focus's right/forward plane: angle 0 puts the camera along
            // right, 90 along forward.
            m_OffestVector = controller.focusTransform.transform.right * Mathf.Cos(ml_Rad) + controller.focusTransform.transform.forward * Mathf.Sin(ml_Rad);

            position = controller.focusTransform.localPosition + m_OffestVector * m_Distance + m_HeightVector;

            // The aim direction runs from the camera to the focus raised by m_CarHeight.
            rotation = Quaternion.LookRotation(controller.focusTransform.localPosition - position + m_CarHeightVector);


        }
    }


    public override void Reset()
    {
        base.Reset();

        angle = m_StartAngle;
        m_HeightVector.y = m_Height;
        m_CarHeightVector.y = m_CarHeight;
   }

    public override void BeginUse()
    {
        base.BeginUse();

        angle = m_StartAngle;
        m_HeightVector.y = m_Height;
        m_CarHeightVector.y = m_CarHeight;
    }
}
