using UnityEngine;

public class FollowGameObject : MonoBehaviour {


    public Transform followGameObject;
    public float distance;
    public float height = 1.0f;
	 

	// Use this for initialization
	void Start () {
            	
	}
	
	// Update is called once per frame
	void Update () {
	
        Vector3 lVector3 = new Vector3(0,height,0);

        // calculate delta vector
        Vector3 lDelta = transform.localPosition - lVector3  - followGameObject.localPosition;
        // Only the direction is kept, so the camera always ends up exactly distance away from the
        // height-raised focus. If the camera already sits on that point, the delta is zero and so
        // is the direction.
        lDelta.Normalize();

        // position follow camera 'behind' focus
        transform.localPosition = followGameObject.localPosition + lDelta * distance + lVector3;

        // point camera at focus
        transform.localRotation = Quaternion.LookRotation(-lDelta);


	}



    public void SetInitialPositionAndOrientation()
    {
        if (followGameObject != null)
        {
            transform.localRotation = followGameObject.localRotation;
            transform.localPosition = followGameObject.localPosition;
            // Starts in front of the target along its forward axis; Update then keeps that side.
            transform.localPosition += followGameObject.forward * distance + new Vector3(0, height, 0);
        }
    }
}
