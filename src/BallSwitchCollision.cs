/*
 * Routes collision and trigger messages from child CollisionEventBroadcaster components to three
 * public delegate fields that listeners assign. Awake wires each broadcaster by its tag:
 * broadcasters tagged "Soft" report only trigger entries, as hurt events, while all others feed
 * the collision-enter, trigger-enter and trigger-exit handlers. SetCollisionState swaps the off
 * and on visuals and records the on state, which suppresses enter events while set; exit and hurt
 * events are raised regardless. RunValidation throws when neither a collider nor a broadcaster can
 * be found.
 */
using UnityEngine;


public class BallSwitchCollision : TrackObjectCollision
{
    public delegate void SwitchCollision(BallSwitchCollision lSender);

    public SwitchCollision		OnBallSwitchHurtEnter;
    public SwitchCollision		OnBallSwitchTriggerEnter;
    public SwitchCollision		OnBallSwitchTriggerExit;

    [SerializeField]
    GameObject		p_Off;
    [SerializeField]
    GameObject		p_On;
    [SerializeField]
    Transform       p_Trigger;

    /// <summary>
    /// Tracks whether p_On is showing; while true, both collision entries and trigger entries are
    /// ignored. It starts false, so enter events fire until SetCollisionState(false) is called.
    /// </summary>
    bool			p_OnState;

    [Header("Entity Config")]
    [SerializeField]
    bool			p_NoKill;
    
    public bool noKill { get { return p_NoKill; } }

    /// <summary>
    /// kill true shows p_Off and clears the on state so enter events flow; kill false shows p_On
    /// and sets it, blocking them.
    /// </summary>
    public void  SetCollisionState(bool kill)
    {
        p_Off.SetActive(kill);
        p_On.SetActive(!kill);

        p_OnState = !kill;
    }

    protected override void Awake()
    {
        base.Awake();

        // Passing true includes inactive children, so broadcasters on disabled objects are
        // subscribed too and fire once those objects are enabled.
        CollisionEventBroadcaster[] broadcasters = GetComponentsInChildren<CollisionEventBroadcaster>(true);
        for (int i = 0; i < broadcasters.Length; i++)
        {
            switch (broadcasters[i].tag)
            {
                // A "Soft" broadcaster gets only the hurt handler; its collisions and trigger
                // exits are not forwarded at all.
                case "Soft":
                    broadcasters[i].TriggerEnter += OnHurtEnter;
                    break;
                default:
                    broadcasters[i].CollisionEnter += OnCollisionEnter;
                    broadcasters[i].TriggerEnter += OnTriggerEnter;
                    broadcasters[i].TriggerExit += OnTriggerExit;
                    break;
            }
        }
    }

    public override void RunValidation()
    {
        base.RunValidation();

        ValidateHasCollision();
        ValidateCollisionSetup();
    }

    public void ValidateHasCollision()
    {
        if ((this.GetComponent<Collider>() == null) && (this.GetComponentsInChildren<Collider>(true).Length == 0))
        {
            throw new System.Exception("No Colliders BallSwitchCollision " + TrackSystemHelper.TryGetPrefabPath(this.gameObject));
        }
    }

    public void ValidateCollisionSetup()
    {
        ValidateHasCollision();

        // A broadcaster is only required when the root has no collider, because Unity delivers
        // OnCollisionEnter and OnTriggerEnter directly to components on the collider's own
        // GameObject.
        if ((this.GetComponent<Collider>() == null) && (this.GetComponentsInChildren<CollisionEventBroadcaster>(true).Length == 0))
        {
            throw new System.Exception("No CollisionEventBroadcaster's on child colliders to pass collision message to BallSwitchCollision " + TrackSystemHelper.TryGetPrefabPath(this.gameObject));
        }
    }

    /// <summary>
    /// A solid collision raises the same trigger-enter delegate as a trigger entry, so listeners
    /// can't tell the two apart.
    /// </summary>
    public void OnCollisionEnter(Collision pCollision)
    {
        if (!p_OnState && OnBallSwitchTriggerEnter != null) 
        { 
            OnBallSwitchTriggerEnter(this); 
        }
    }

    public void OnTriggerEnter(Collider pOtherCollider)
    {
        if (!p_OnState && OnBallSwitchTriggerEnter != null) 
        { 
            OnBallSwitchTriggerEnter(this); 
        }
    }

    /// <summary>
    /// Exit is not gated by p_OnState, so listeners see exits even while the switch is on.
    /// </summary>
    public void OnTriggerExit(Collider pOtherCollider)
    {
        if (OnBallSwitchTriggerExit != null) 
        { 
            OnBallSwitchTriggerExit(this); 
        }
    }

    public void OnHurtEnter(Collider pOtherCollider)
    {
        if (OnBallSwitchHurtEnter != null) 
        { 
            OnBallSwitchHurtEnter(this); 
        }
    }
}
