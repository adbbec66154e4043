/*
 * Forwards every collision entry and trigger entry, from this object's child
 * CollisionEventBroadcaster components and from Unity messages on the object itself, to one
 * OnBreakableCollision event carrying the sender. Awake subscribes each broadcaster once, inactive
 * ones included. RunValidation requires at least one collider, at least one collider tagged
 * Obstacle or ObstacleNoKill on the Obstacle layer, and a broadcaster whenever the root has no
 * collider of its own.
 */
using System.Linq;
using UnityEngine;


public class BreakableObjectCollision : TrackObjectCollision
{
    public delegate void BreakableCollision(BreakableObjectCollision pSender);
    public event BreakableCollision OnBreakableCollision;

    protected override void Awake()
    {
        base.Awake();

        CollisionEventBroadcaster[] broadcasters = GetComponentsInChildren<CollisionEventBroadcaster>(true);
        for (int i = 0; i < broadcasters.Length; i++)
        {
            // Both collisions and trigger entries are routed to the same event, so a listener
            // receives one call per contact of either kind.
            broadcasters[i].CollisionEnter += OnCollisionEnter;
            broadcasters[i].TriggerEnter += OnTriggerEnter;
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
            throw new System.Exception("No Colliders BreakableObjectCollision " + TrackSystemHelper.TryGetPrefabPath(this.gameObject));
        }

        // GetComponentsInChildren also returns the root's own collider, and the tag and the layer
        // must both match on the same collider for the check to pass.
        if (!this.GetComponentsInChildren<Collider>(true).Any(collider => (collider.tag == "Obstacle" || collider.tag == "ObstacleNoKill") && collider.gameObject.layer == (int)GameController.GameLayers.Obstacle))
        {
            throw new System.Exception("Expected at least one collider with tag:Obstacle or ObstacleNoKill and game layer:" + GameController.GameLayers.Obstacle);
        }
    }

    public void ValidateCollisionSetup()
    {
        ValidateHasCollision();

        // Broadcasters are needed only when the root lacks a collider, since a root collider makes
        // Unity call OnCollisionEnter and OnTriggerEnter here directly.
        if ((this.GetComponent<Collider>() == null) && (this.GetComponentsInChildren<CollisionEventBroadcaster>(true).Length == 0))
        {
            throw new ValidationException("No CollisionEventBroadcaster's on child colliders to pass collision message to BreakableObjectCollision " + TrackSystemHelper.TryGetPrefabPath(this.gameObject), this.gameObject);
        }
    }

    public void OnCollisionEnter(Collision pCollision) 
    {
        // With no subscribers the null check makes the contact a no-op.
        if (OnBreakableCollision != null) { OnBreakableCollision(this); }
    }

    public void OnTriggerEnter(Collider pOtherCollider)
    {
        if (OnBreakableCollision != null) { OnBreakableCollision(this); }
    }
}
