/*
 * Spins a moving track object's wheels to match how far it has travelled. UpdateWheels compares
 * the current position with the one stored by the previous call, turns that distance into degrees
 * and rotates each wheel about its local X axis. OnEnable seeds the stored position, so the first
 * update measures from where the object was enabled. Validation checks the wheels only when some
 * are listed.
 */
using UnityEngine;

[ExecuteInEditMode]
public class SidePopperModel : TrackObjectModel
{

    public Transform[] wheels;
    public float wheelRadius;

    public Vector3 lastPosition;
    
    protected override void Awake()
    {
        base.Awake();
    }
    
    protected override void OnDrawGizmos()
    {
        base.OnDrawGizmos();
    }
    
    protected override void OnDrawGizmosSelected()
    {
        base.OnDrawGizmosSelected();
    }
	public override void DrawGizmos(bool pSelected)
	{
		base.DrawGizmos(pSelected);

        if (wheels != null)
        {
            for (int i = 0; i < wheels.Length; i++)
            {
                if (wheels[i] == null)
                    continue;

                Transform lWheel = wheels[i];
            }
        }        
    }

    public override void RunValidation()
    {
        if (wheels != null && wheels.Length > 0)
        {
            //Check that wheels have been set up if any have
            if (wheelRadius == 0)
                throw new ValidationException("Wheel radius cannot be zero in SidePopperModel", gameObject);

            for (int i = 0; i < wheels.Length; i++)
                if (wheels[i] == null)
                    throw new ValidationException("Null Wheel on SidePopperModel at index:" + i, gameObject);
        }
    }

    void OnEnable()
    {
        lastPosition = _transform.position;
    }
        


    
    /// <summary>
    /// Returns early when there are no wheels or the radius is zero, leaving lastPosition
    /// unchanged.
    /// </summary>
    public void UpdateWheels()
    {
        if (wheels == null || wheels.Length == 0 || wheelRadius == 0)
            return;

        float lDistance = Vector3.Distance(lastPosition, _transform.position);
        float lCircum = 2f * Mathf.PI * wheelRadius;

        // Degrees equal 360 times distance over circumference; with radius 0.5 the circumference
        // is about 3.14, so moving 1.57 units turns the wheels 180 degrees.
        float lPercRevolved = (360f * lDistance) / lCircum;

        //negative direction is if last to this are below the plane. i.e. going up hill facing forwards
        Plane lPlane = new Plane(_transform.forward, _transform.position);
        
        // A point one unit ahead always lies on the plane's positive side. The sign therefore
        // flips when the previous position was in front of the object, meaning it moved backwards
        // relative to its facing.
        if (lPlane.GetSide(lastPosition) == lPlane.GetSide(_transform.position + _transform.forward))
            lPercRevolved *= -1;

        for (int i = 0; i < wheels.Length; i++)
        {
            if (wheels[i] != null)
                wheels[i].Rotate(new Vector3(lPercRevolved, 0, 0));
        }

        // Stored last, so the next call measures only the movement since this one.
        lastPosition = _transform.position;
    }
}
