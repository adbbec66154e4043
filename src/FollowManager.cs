/*
 * Records a short trail of the player's recent positions and places follower transforms along it
 * at a chosen path distance behind the player. LateUpdate adds a sample whenever the player has
 * moved more than one unit from the newest one, keeping at most 17 samples with the newest at
 * index 0. Each sample stores its straight-line distance to the next-older sample. UpdateDistance
 * walks those lengths to find the requested point, and ResetMovement must run before either, since
 * both read the first two samples.
 */
using System.Collections.Generic;
using UnityEngine;

public class FollowManager : SingletonMonoBehaviour < FollowManager >
{
   
    /// <summary>
    /// One trail sample: the player's position and Euler rotation when recorded, plus m_Distance,
    /// the gap to the next-older sample (0 for the seed sample placed by ResetMovement).
    /// </summary>
    public class ScyllaFollow

    {

        public Vector3 m_Rotation;

        public Vector3 m_Position;

        public float m_Distance;

        

       public ScyllaFollow( Vector3 lPos, Vector3 lRot ) 

       {

           m_Position = lPos;

           m_Rotation = lRot;

       }

        

    }

    

    /// <summary>
    /// Newest sample first; 128 is only preallocated capacity, and RecordTrail keeps the count at
    /// 17 or fewer.
    /// </summary>
    List< ScyllaFollow > m_FollowList =new List< ScyllaFollow >( 128 );
    
    //===========================================================================================================
    //===========================================================================================================
    
    void Start ()
    
    {
        
        ResetMovement();
        
    }
    
    //===========================================================================================================
    //===========================================================================================================

    void LateUpdate ()

    {

        if ( SingletonMonoBehaviour< PlayerController >.Instance.GameRunning )

        {
            
            RecordTrail();
                    
        }
        
    }

    //===========================================================================================================
    //===========================================================================================================
    
    void RecordTrail ()
    
    {
       
        // Sampling only after more than one unit of movement means a full trail of 17 samples
        // spans more than 16 units of path.
        if ( Vector3.Distance( SingletonMonoBehaviour< PlayerController >.Instance.m_HugoTransform.position, m_FollowList[ 0 ].m_Position ) > 1 )
        
        {
            
            // Dropping the oldest sample before inserting caps the list: at 17 samples one is
            // removed and one added, and at 16 or fewer the list grows by one.
            if ( m_FollowList.Count > 16 )
            
            {
                
                m_FollowList.RemoveAt( m_FollowList.Count - 1 );
                
            }
            
            
            m_FollowList.Insert( 0, new ScyllaFollow( SingletonMonoBehaviour< PlayerController >.Instance.m_HugoTransform.position, SingletonMonoBehaviour< PlayerController >.Instance.m_HugoTransform.rotation.eulerAngles ) );
            
            
            m_FollowList[ 0 ].m_Distance = Vector3.Distance( m_FollowList[ 0 ].m_Position, m_FollowList[ 1 ].m_Position);
            
        }

    
    }
    
    //===========================================================================================================
    //===========================================================================================================
    
    public void ResetMovement()
        
        {
            
            // Seeds two samples, one 20 units behind the player on negative Z and the current
            // position in front of it, so the first segment is 20 long and the list never drops
            // below two entries.
            m_FollowList.Clear();
            
            m_FollowList.Add( new ScyllaFollow( SingletonMonoBehaviour <PlayerController>.Instance.m_HugoTransform.position + new Vector3( 0.0f, 0.0f, -20.0f ), 
                SingletonMonoBehaviour< PlayerController >.Instance.m_HugoTransform.rotation.eulerAngles )  );
            
            m_FollowList.Insert( 0, new ScyllaFollow( SingletonMonoBehaviour< PlayerController >.Instance.m_HugoTransform.position, 
            SingletonMonoBehaviour< PlayerController >.Instance.m_HugoTransform.rotation.eulerAngles ) );
             
            
            m_FollowList[ 0 ].m_Distance = Vector3.Distance( m_FollowList[ 0 ].m_Position, m_FollowList[ 1 ].m_Position);
            
            
        }
        
    //===========================================================================================================
    //===========================================================================================================

    public void UpdateDistance ( float lNewDistance, Transform lTransfrom  )

    {

        // Sums the player-to-newest gap plus each segment length until the total passes
        // lNewDistance; if the target is beyond the whole trail, the loop ends without moving
        // lTransfrom.
        float lDistance = Vector3.Distance( SingletonMonoBehaviour< PlayerController >.Instance.m_HugoTransform.position, m_FollowList[ 0 ].m_Position);
                
        float lTime = 0.0f;
            

        for ( int i = 0; i < m_FollowList.Count; ++i )
        
        {
            
            lDistance+=m_FollowList[ i ].m_Distance;
            
            if ( lDistance > lNewDistance )
            
            {

                // The oldest sample has nothing older to interpolate toward, so a target inside
                // its segment leaves the transform unmoved.
                if ( i >= m_FollowList.Count - 1 )

                    break;

                
                lDistance-=m_FollowList[ i ].m_Distance;
                
                // Example: player 0.5 from sample 0, segment 0 is 2 long, target 1.5: the sum 2.5
                // passes 1.5, drops back to 0.5, and lTime = (1.5 - 0.5) / 2 = 0.5, halfway to
                // sample 1. A target below the player gap gives a negative lTime, which
                // Vector3.Lerp clamps to sample 0.
                lTime = 1.0f / m_FollowList[ i ].m_Distance * ( lNewDistance - lDistance );
                

                // Samples are world positions written to localPosition, so they line up only when
                // the follower has no parent or an untransformed one.
                lTransfrom.localPosition  = ( Vector3.Lerp( m_FollowList[ i ].m_Position, m_FollowList[ i + 1 ].m_Position, lTime ) );
                

                Quaternion lRot = Quaternion.LookRotation( m_FollowList[ i ].m_Position - lTransfrom.localPosition );
                

                // Faces the newer sample, easing 10% of the way per call instead of snapping.
                lTransfrom.localRotation = Quaternion.Lerp( lTransfrom.localRotation, lRot, 0.1f );
                break;

            } 
            
         }

    }
    
    //===========================================================================================================
    //===========================================================================================================

     
    void OnDrawGizmos()
    
    {
        
        Gizmos.color = Color.yellow;
        
        // Scene view aid: yellow spheres of radius 0.1 at each sample, drawn once there are at
        // least two.
        if ( m_FollowList != null && m_FollowList.Count > 1 )
        
        {
            
            for ( int i = 0; i < m_FollowList.Count; ++i )
            
            {
                
                    Gizmos.DrawSphere( m_FollowList[ i ].m_Position, 0.1f  );
                
            }
            
        }
            
    }

    
}
