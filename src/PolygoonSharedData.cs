using UnityEngine;

[System.Serializable]
public class PolygoonSharedData
{
	/// <summary>
	/// Never assigned in the shown code, including SetData.
	/// </summary>
	public GameObject			p_GameObject;								// Cached our gameObject
	public Transform			p_Transform;								// Cached our transform
	public Animation			p_Animation;								// Cached our animation

	public PolygoonTrackView	p_TrackView;								// TrackView is the shared data used to update our track visual (TrackTransforder, Model, Light)
	public PolygoonData			p_TrackData;								// TrackData is our shared data prefab
	public PolygoonModel		p_TrackModel;								// TrackModel is our shared instance for visual models
	public PolygoonCollision	p_TrackCollision;							// TrackCollision is our shared instance for collision detection

	/// <summary>
	/// Coins granted to the player when tackled.
	/// </summary>
	public const int			kCoinsOnTackle		= 5;					// How many coins the player collects when tackled

	// Animation constants
	public const string			kAnimIdle			= "Idle";				// Idle
	public const string			kAnimIdleToRun		= "IdleToRun";			// Idle to run with anim
	public const string			kAnimRun			= "Run";				// Run
	public const string			kAnimSwitchL		= "Switch_L";			// Switches to the left
	public const string			kAnimSwitchR		= "Switch_R";			// Switches to the right
	public const string			kAnimTackleIn		= "SlideIn";			// Get on the ground
	public const string			kAnimTackleLoop		= "Slide";				// Slide on the ground
	public const string			kAnimTackleOut		= "SlideOut";			// Get back up

	// State instances
	public PolygoonIdleState	p_IdleState;
	public PolygoonChaseState	p_ChaseState;
	public PolygoonTackleState	p_TackleState;

	// Create the state instances sharing this data
	public PolygoonSharedData(Animation lAnimation)
	{
		p_IdleState 	= new PolygoonIdleState(this, 0f);
		// Only the chase state uses the switch time, since idle and tackle never call
		// ReachedMaxSwitchDistance.
		p_ChaseState	= new PolygoonChaseState(this, 1.2f);
		p_TackleState	= new PolygoonTackleState(this, 0f);
	}

	// Setup our data with the requirements of this behaviour
	public void SetData(Transform lTransform, Animation lAnimation, PolygoonTrackView lTrackView, PolygoonData lTrackData, PolygoonModel lTrackModel, PolygoonCollision lTrackCollision)
	{
		p_Transform						= lTransform;
		p_Animation						= lAnimation;
		p_TrackView						= lTrackView;
		p_TrackData						= lTrackData;
		p_TrackModel					= lTrackModel;
		p_TrackCollision				= lTrackCollision;
	}
}
