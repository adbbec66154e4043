/*
 * Shows the target for duration seconds each time a random countdown between minTime and maxTime
 * runs out, then draws a fresh countdown.
 */
using UnityEngine;

public class RandomFlash : MonoBehaviour {

    public GameObject target;
    private float countdown;
    public float minTime = 1.0f;
    public float maxTime = 3.0f;
    public float duration = 0.1f;

    public void OnEnable()
    {
        countdown = Random.Range(minTime, maxTime);
    }

    public void Update()
    {
        countdown -= Time.deltaTime;
        target.SetActive(countdown < 0);
        if(countdown < -duration)
            countdown = Random.Range(minTime, maxTime);
    }

}
