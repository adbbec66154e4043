/*
 * During the endless state, each frame measures how far ahead of Hugo this obstacle lies along z,
 * turns that into seconds to arrival using the player's velocity, plays one random clip once that
 * time drops to targetTime, then fades the volume after Hugo passes. Awake picks the audio source
 * and removes the component on devices below minimumPerformance. OnEnable resets the play latch
 * and volume so each enable can play again.
 */
using UnityEngine;

public class PlaySFX : MonoBehaviour, ValidationUtility.IValidatable
{
    public AudioClip[] ObstacleSFX;

    private Transform _transform;
    private AudioSource _audioSource;

    /// <summary>
    /// Latch: after the clip plays, time stops updating and no further play happens until OnEnable.
    /// </summary>
    bool isHugoInRange = false;
    float distance;
    float time = 0;

    public float targetTime;  //The time it takes Hugo to collide with hurdle
    public float cutOffDistance = 30; //The distance at which the volume starts to decrease
    public PerformanceDetector.PerformanceLevel minimumPerformance = PerformanceDetector.PerformanceLevel.HIGH;

    void Awake()
    {
        if (SingletonMonoBehaviour<PerformanceDetector>.Instance.performanceLevel < minimumPerformance)
        {
            Destroy(this);
        }

        _transform = transform;

        if (gameObject.GetComponent<AudioSource>() == null)
        {
            // Falls back to the first AudioSource in children, inactive ones included.
            AudioSource[] candidates = gameObject.GetComponentsInChildren<AudioSource>(true);
            if (candidates.Length > 0)
            {
                _audioSource = candidates[0];
            }
            else
            {
                // With no clips the component just disables itself; clips without a source are an
                // error.
                if (ObstacleSFX.Length == 0) {
                    enabled = false;
                } else {
                    DebugUtil.LogError(name + " expected an audio source on the object to play sfx, but none were found", gameObject);
                }
            }
        }
        else
        {
            _audioSource = gameObject.GetComponent<AudioSource>();
	    }
    }

    void OnEnable()
    {
        isHugoInRange = false;
        _audioSource.Stop();
        _audioSource.volume = 1.0f;
    }

    void Update()
    {
        if (SingletonMonoBehaviour<GameController>.Instance.state != GameController.State.Endless) {
            return;
        }

        //calculations to determine when the vault will be in the correct position to play different sfx
        distance = _transform.position.z - SingletonMonoBehaviour<PlayerController>.Instance.m_HugoTransform.position.z;

        //need to store variable otherwise the time will be negative after passing the vault
        if (!isHugoInRange)
        {
            // Example: distance 20 at velocity 10 gives 2 seconds, so targetTime 2 fires this
            // frame.
            time = distance / SingletonMonoBehaviour<PlayerController>.Instance.CurrentVelocity;
        }

        //Decreasing the volume of the sound after passing the vault
        if (distance < 0f)
        {
            // With cutOffDistance 30, being 15 units past gives volume 0.5; Lerp clamps, so beyond
            // 30 it is silent.
            _audioSource.volume = Mathf.Lerp(1.0f, 0f, distance / (-cutOffDistance));
        }

        if (time <= targetTime && !isHugoInRange)
        {
            PlayObstacleSFX();
            isHugoInRange = true;
        }
    }

    void PlayObstacleSFX()
    {
        if (ObstacleSFX.Length == 0)
        {
            return;
        }
        // Integer Random.Range excludes the upper bound, so every index can be chosen.
        _audioSource.clip = ObstacleSFX[Random.Range(0, ObstacleSFX.Length)];
        _audioSource.PlayOneShot(_audioSource.clip);
    }

    public void RunValidation()
    {
        if (ObstacleSFX != null && ObstacleSFX.Length > 0)
        {
            for(int i = 0; i < ObstacleSFX.Length; i++)
            {
                if (ObstacleSFX[i] == null)
                {
                    throw new ValidationException("Expected non-null SFX in ObstaclesSFX for:" + this.name, this.gameObject);
                }
            }

            if (gameObject.GetComponentsInChildren<AudioSource>(true).Length == 0)
            {
                throw new ValidationException(this.name + " has sounds but no audio source on CarraigeMesh!", this.gameObject);
            }
        }
    }
}
