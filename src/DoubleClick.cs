/*
 * Runs an inspector-assigned event delegate when this object receives OnDoubleClick, if a delegate
 * is set.
 */
using UnityEngine;

public class DoubleClick : MonoBehaviour {

    public EventDelegate DoubleClickResponse;

    private void OnDoubleClick() 
    {
        if(DoubleClickResponse != null)
        {
            DoubleClickResponse.Execute();
        }
    }
}
