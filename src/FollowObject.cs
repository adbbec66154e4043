/*
 * Each frame while the game is running, asks FollowManager to place this object's cached transform
 * m_Distance units of path behind the player along the recorded trail.
 */
using UnityEngine;



public class FollowObject : MonoBehaviour

{
    
    Transform m_Transform;
    
    public float m_Distance; 

    //=====================================================
   
    void Awake ()

    {

        m_Transform = transform;

	}
    
    //=====================================================
    
    void Update ()

    {
        
        if ( SingletonMonoBehaviour< PlayerController >.Instance .GameRunning )
        
        {

            SingletonMonoBehaviour< FollowManager >.Instance.UpdateDistance( m_Distance, m_Transform );

        } 

    }

}
