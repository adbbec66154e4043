using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Owns the child camera behaviours, runs the active one, and blends from the previous one while a
/// transition is in progress.
/// </summary>
public class CameraController : SingletonMonoBehaviour<CameraController>
{
    // scene's camera gameobject and transform
    public Camera mainCamera;
    public Transform mainCameraTransform; 

    // focus transform ( players transform instance usually centered at their feet
    public Transform focusTransform;

    // default camera controller behaviour
    public string defaultBehaviour;

    // transition to behaviours
    [System.Obsolete("Replaced by mainCameraSkyPlane")]
    public SkyQuad mainCameraSkyQuad;
    public GameObject mainCameraSkyGradient;
    private CameraBehaviour m_LastBehaviour;


	
    [SerializeField] private CameraBehaviour 					m_CurrentBehaviour;
    private Dictionary<string, CameraBehaviour> 	m_CameraBehaviours;
    private float m_TransitionWeight = 1f;
    private float m_TransitionTime = 1f;

    public HugoCurvedWorldController CurvedWorldController { get; private set; }
    public bool InTransition { get; private set; }
    public float AspectScale {
        get { return m_AspectScale; }
    }

    private float m_AspectScale;

    public CameraBehaviour CurrentBehaviour
    {
        get { return m_CurrentBehaviour; }
    }

    public bool CurveWorld
    {
        get { return CurvedWorldController.bIsDisabled; }
        set { CurvedWorldController.bIsDisabled = value; }
    }

    private void Start()
    {
        mainCameraSkyQuad.gameObject.SetActive(false);

        CameraBehaviour[] lCameraBehaviours = GetComponentsInChildren<CameraBehaviour>();
        m_CameraBehaviours = new Dictionary<string, CameraBehaviour>();

        CurvedWorldController = GetComponent<HugoCurvedWorldController>();

        foreach (CameraBehaviour b in lCameraBehaviours)
        {
            // Child objects must be named with an underscore, and the key is the text after the
            // first underscore. A name without one throws, and a duplicate key throws from Add.
            m_CameraBehaviours.Add(b.name.Split('_')[1], b);
            b.controller = this;
            b.Reset();
        }
        BeginUse(defaultBehaviour, false);
        // The aspect scale is set after BeginUse, so the InternalUpdate that BeginUse runs still
        // sees 0.
        m_AspectScale = 1.5f;
    }

    private void LateUpdate()
    {
        // update current camera behaviour
        if (m_CurrentBehaviour != null)
        {
            // dirty hack related to a bigfoot throws screen bending issue
            CurvedWorldController._V_CW_X_Bend_Size_GLOBAL = 0;
            CurvedWorldController._V_CW_Y_Bend_Size_GLOBAL = 0;

            // Both behaviours write to the shared curved-world controller with complementary
            // weights, so the bend size is reset to zero first each frame.
            m_CurrentBehaviour.InternalUpdate();
            m_CurrentBehaviour.InterpolateUpdateResults();
            m_CurrentBehaviour.UpdateCurvedWorld(CurvedWorldController, m_TransitionWeight);

            if (InTransition)
            {
                // update last camera behaviour (for transition)
                m_LastBehaviour.InternalUpdate();
                m_LastBehaviour.InterpolateUpdateResults();
                m_LastBehaviour.UpdateCurvedWorld(CurvedWorldController, 1f - m_TransitionWeight);

                // The weight moves from 0 to 1 over m_TransitionTime seconds. For example, 0.5
                // seconds at 60 fps adds about 0.033 per frame.
                m_TransitionWeight += Time.deltaTime / m_TransitionTime;

                if (m_TransitionWeight >= 1f)
                {
                    InTransition = false;
                    //End of transition
                    m_TransitionWeight = 1f;
                    // The outgoing behaviour is ended once its weight reaches zero, but it is
                    // still used in this frame's lerp below, which now sits at weight 1.
                    EndUse(m_LastBehaviour);
                }

                // interpolate transform
                mainCameraTransform.localPosition = Vector3.Lerp(m_LastBehaviour.m_Transform.localPosition, m_CurrentBehaviour.m_Transform.localPosition, m_TransitionWeight);
                mainCameraTransform.localRotation = Quaternion.Lerp(m_LastBehaviour.m_Transform.localRotation, m_CurrentBehaviour.m_Transform.localRotation, m_TransitionWeight);

                // interpolate field of view
                mainCamera.fieldOfView = m_LastBehaviour.fieldOfView * (1f - m_TransitionWeight) + m_CurrentBehaviour.fieldOfView * m_TransitionWeight;
            }
            else
            {
                // copy transformed directly from behaviour
                mainCameraTransform.localPosition = m_CurrentBehaviour.m_Transform.localPosition;
                mainCameraTransform.localRotation = m_CurrentBehaviour.m_Transform.localRotation;
                mainCamera.fieldOfView = m_CurrentBehaviour.fieldOfView;
            }
        }
    }


    /// <summary>
    /// Begin using behaviour.
    /// </summary>
    /// <param name="name">Name.</param>
    /// <param name="transition">If set to <c>true</c> transition from current behaviour.</param>
    public void BeginUse(string name, bool transition = true)
    {
        BeginUse(GetBehaviour(name), transition);
    }

    /// <summary>
    /// Begin using behaviour, and set transition time.
    /// </summary>
    /// <param name="name">Name.</param>
    /// <param name="lTransition">L transition time given in seconds.</param>
    public void BeginUse(string name, float lTransition)
    {
        BeginUse(GetBehaviour(name), true);
        // Assigned after BeginUse so that it overrides the behaviour's own transitionTime.
        m_TransitionTime = lTransition;
    }

    /// <summary>
    /// Begin using behaviour.
    /// </summary>
    /// <param name="lBehaviour">L behaviour.</param>
    /// <param name="lTransition">If set to <c>true</c> l transition from current behaviour.</param>
    public void BeginUse(CameraBehaviour lBehaviour, bool lTransition = true)
    {

        if (lBehaviour != null && lBehaviour != m_CurrentBehaviour)
        {
            // Interrupting a blend drops the older outgoing behaviour, because only two behaviours
            // can be blended at once.
            if (InTransition && m_LastBehaviour != null)
            {
                m_LastBehaviour.EndUse();
            }
            lBehaviour.BeginUse();
            // Running one update straight away gives the new behaviour a valid transform before
            // the first blended frame.
            lBehaviour.InternalUpdate();
            m_LastBehaviour = m_CurrentBehaviour;
            m_CurrentBehaviour = lBehaviour;

            InTransition = lTransition && m_LastBehaviour != null;

            m_TransitionTime = m_CurrentBehaviour.transitionTime;

            // Inverting the weight lets an interrupted blend carry on from its current mix. Cut
            // off at 0.3, the new blend starts at 0.7, not 0.
            m_TransitionWeight = 1f - m_TransitionWeight;

            // An instant switch skips the blend by forcing the weight to full.
            if (!lTransition || m_LastBehaviour == null || m_CurrentBehaviour.transitionTime <= 0f)
            {
                m_TransitionWeight = 1f;
            }
        }
    }

    private void EndUse(CameraBehaviour behaviour)
    {
        behaviour.EndUse();
    }

    /// <summary>
    /// Gets the behaviour.
    /// </summary>
    /// <returns>The behaviour.</returns>
    /// <param name="name">Name.</param>
    private CameraBehaviour GetBehaviour(string name)
    {
        // An unknown or unregistered name returns null, which makes BeginUse do nothing.
        if (m_CameraBehaviours != null && m_CameraBehaviours.ContainsKey(name))
        {
            return m_CameraBehaviours[name];
        }
        return null;
    }



    /// <summary>
    /// Clear Current Camera Behavioiur 
    /// </summary>
    public void ClearCameraBehaviour()
    {

        // With no current behaviour, LateUpdate stops moving the camera.
        m_CurrentBehaviour      = null;
        m_LastBehaviour         = null;
    }
}
