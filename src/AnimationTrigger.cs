/*
 * On trigger entry, cross-fades the target to the trigger clip unless it is already playing, then
 * queues the default clip.
 */
using UnityEngine;

public class AnimationTrigger : MonoBehaviour {

    public Animation target;
    public string triggerAnim;
    public string defaultAnim;

    public float fadeLength = 1.0f;

    private void OnTriggerEnter(Collider other)
    {
        if (target.IsPlaying(triggerAnim) == false)
        {
            target.CrossFade(triggerAnim, fadeLength);
            target.PlayQueued(defaultAnim);
        }
    }
}
