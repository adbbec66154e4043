/*
 * Holds the serialized settings of a ball switch's model: hit target transforms, hit audio clips,
 * a particle effect name, pickup spawn data, an Animation and a minimum performance level, exposed
 * through read-only properties. PlayParticles asks the TrackParticleMgr singleton to play the
 * named effect at the target, and PlayAudio plays each hit clip either at once or after a delay
 * measured in fractions of the animation clip's length. The Awake, gizmo and validation overrides
 * only call their base versions.
 */
using UnityEngine;

public class BallSwitchModel : TrackObjectModel, ValidationUtility.IValidatable
{
    [SerializeField]
    Transform       p_Target;
    [SerializeField]
    Transform       p_TargetVisuals;

    [SerializeField]
    AudioPoolClip[] p_HitAudio;
    [SerializeField]
    string          p_HitParticles;
    [SerializeField]
    PickupSpawner.PickupSpawnerData p_HitPickup;

    [SerializeField]
    bool			p_HiddenTargetGoal;
    [SerializeField]
    bool			p_InvincibleKeepModel;
    [SerializeField]
    Animation p_Animation;

    [SerializeField]
    PerformanceDetector.PerformanceLevel p_MinPerformance = PerformanceDetector.PerformanceLevel.HIGH;

    public PerformanceDetector.PerformanceLevel    minPerformance { get { return p_MinPerformance; } }

    public Transform  target { get { return p_Target; } }
    public Transform  targetVisuals { get { return p_TargetVisuals; } }
    public PickupSpawner.PickupSpawnerData hitPickup { get { return p_HitPickup; } }

    public bool hiddenTargetGoal { get { return p_HiddenTargetGoal; } }
    public bool invincibleKeepModel { get { return p_InvincibleKeepModel; } }
    /// <summary>
    /// The new modifier hides the inherited member named animation, so callers of this property get
    /// the serialized p_Animation.
    /// </summary>
    public new Animation animation { get { return p_Animation; } }

    public override void RunValidation()
    {
        base.RunValidation();
    }

    public void PlayParticles()
    {
        // Both a non-empty effect name and a target are required; otherwise nothing is spawned.
        if (!string.IsNullOrEmpty(p_HitParticles) && p_Target != null)
        {
            // The effect is placed at the target, and its rotation is the target's rotation
            // followed by the turn that carries the target's up axis onto world back.
            SingletonMonoBehaviour<TrackParticleMgr>.Instance.PlayAtPoint(p_HitParticles, p_Target.position, (Quaternion.FromToRotation(p_Target.up, Vector3.back) * p_Target.rotation));
        }
    }

    public void PlayAudio()
    {
        // The clip length is read before the audio array is checked, so p_Animation and its clip
        // must be assigned whenever PlayAudio is called.
        float clipLength = animation.clip.length;

        if (p_HitAudio != null)
        {
            for (int i = 0; i < p_HitAudio.Length; ++i)
            {
                if (p_HitAudio[i] == null) continue;
                // m_delay is a fraction of the clip length: 0.5 on a 2 second clip plays after 1
                // second, while zero or a negative value plays at once.
                float delay = p_HitAudio[i].m_delay;
                if (delay > 0.0f)
                    p_HitAudio[i].PlayClipTimed(clipLength * delay);
                else
                    p_HitAudio[i].PlayClip();
            }
        }
    }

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
    }
}
