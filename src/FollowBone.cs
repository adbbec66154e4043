/*
 * Copies a named bone's world position and rotation onto this object every frame, after animation
 * has run, while the component is enabled.
 */
using UnityEngine;

public class FollowBone : MonoBehaviour
{
  private Transform m_Transform = null;
  private Transform m_BoneTransform = null;
  
  public string m_BoneName = string.Empty;

  void LateUpdate( )
  {
    if(m_Transform != null && m_BoneTransform != null)
    {
      m_Transform.position = m_BoneTransform.position;
      m_Transform.rotation = m_BoneTransform.rotation;
    }
  }

  void OnEnable()
  {
    m_Transform = transform;
    // Transform.Find searches only the direct children of the rig root's parent, unless the name
    // is a slash-separated path; a null result makes LateUpdate skip.
    m_BoneTransform = SingletonMonoBehaviour<PlayerController>.Instance.m_HugoRigTransformRoot.parent.Find(m_BoneName);
  }

  void OnDisable()
  {
    m_BoneTransform = null;
  }
}
