/*
 * Turns the object each frame by rotateSpeed scaled by deltaTime, so the speed is per second.
 */
using UnityEngine;
 
public class Rotate : MonoBehaviour {
    public Vector3 rotateSpeed;
    void Update()
    {
        transform.Rotate(rotateSpeed * Time.deltaTime);
    }
}
