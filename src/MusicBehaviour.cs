/*
 * Plays either background music or an ambient track through one `AudioSource`, chosen by `OnOff`:
 * music when it is on, ambient when it is off. Requests through `playing` or `PlayingAmbient` only
 * queue a track. `Update` fades the source out, and `PlayQueuedMusic` then starts the queued clip
 * half a second later on the audio clock. `PauseMusic` fades the same source down or up at twice
 * the fade speed, and `SoundOnOff` decides whether the ambient track can be heard while music is
 * off.
 */
using UnityEngine;

/*
 * =========================================================
 * class to handle music triggering
 * =========================================================
 */
public class MusicBehaviour : SingletonMonoBehaviour<MusicBehaviour>
{
    public enum eMusic
    {
        None = -1,
        Menu,
        Game,
        Invincible,
        StarPower,
        EndFlow,
    }

    public enum eAmbient
    {
        None = -1,
        Menu,
        Slums
    }

    [System.Serializable]
    class Music
    {
        [SerializeField]
        public AudioPoolClip m_Audio; // audio itself
        [SerializeField]
        public eMusic m_Music = eMusic.None; // music type enum
    }

    [System.Serializable]
    class Ambient
    {
        [SerializeField]
        public AudioPoolClip m_Audio; // audio itself
        [SerializeField]
        public eAmbient m_Ambient = eAmbient.None; // ambient type enum
    }

    // the main init
    // array of musics passed in here
    [SerializeField]
    Music[] m_Musics;

    [SerializeField]
    Ambient[] m_Ambients;

    /// <summary>
    /// Shared by music and ambient; fetched in `Awake`, so the object needs an `AudioSource`.
    /// </summary>
    AudioSource m_MusicSource;          // audiosource that handles the music
    /// <summary>
    /// Volume applied through `MusicVolume`; `m_VolumeMax` holds the selected entry's configured
    /// volume, which fade-ins stop at.
    /// </summary>
    float m_Volume;                     // current music volume
    float m_VolumeMax;
    /// <summary>
    /// Set while a music switch is pending; while it is set and music is on, `Update` fades out and
    /// then starts the queued track.
    /// </summary>
    bool m_PlayOtherMusic;              // play another music?
    bool m_PlayOtherAmbient = false;
    eMusicState m_MusicState;

    // fade speed for music
    [SerializeField]
    float m_FadeoutSpeed = 1.0f;
    eMusic m_QueuedMusic = eMusic.None;   // next music to play
    eMusic m_CurrentMusic = eMusic.None;   // music currently playing

    eAmbient m_CurrentAmbient = eAmbient.None;   // ambient currently playing
    eAmbient m_QueuedAmbient = eAmbient.None;

    private bool m_MusicOn = true;
    private bool m_SoundOn = true;

    /// <summary>
    /// Setting the track that is already current does nothing unless a switch is pending, so a
    /// request made during a fade can still replace or restore the queued track.
    /// </summary>
    public eMusic playing
    {
        get { return m_CurrentMusic; }
        set
        {
            if (m_CurrentMusic != value || m_PlayOtherMusic)
            {
                m_PlayOtherMusic = true;
                m_QueuedMusic = value;
            }
        }
    }

    public bool isPlaying
    {
        get { return m_MusicSource.isPlaying; }
    }

    /// <summary>
    /// Switches without any fade, and only when the track differs from the current one.
    /// </summary>
    public void PlayMusicNow(eMusic lMusic)
    {
        if (m_CurrentMusic != lMusic)
        {
            m_QueuedMusic = lMusic;
            PlayQueuedMusic();
            m_Volume = m_VolumeMax;
        }
    }

    ePauseState m_PauseState = ePauseState.Normal;
    enum ePauseState
    {
        FaneIn,
        Normal,
        FadeOut
    }

    public eAmbient PlayingAmbient
    {
        get { return m_CurrentAmbient; }
        set
        {
            if (m_CurrentAmbient != value || m_PlayOtherAmbient)
            {
                m_PlayOtherAmbient = true;
                m_QueuedAmbient = value;
            }
        }
    }
    /// <summary>
    /// Switching off queues the ambient (the queued one, or the current one again) and switching on
    /// queues music the same way, so `Update` fades the old track and starts the other kind. When
    /// music is turned on with sound off, the source was at volume 0, so it is stopped at once and
    /// `Update` starts the music on its next frame without a fade.
    /// </summary>
    public bool OnOff
    {
        get { return m_MusicOn; }
        set
        {
            m_MusicOn = value;
            if (m_MusicSource != null)
            {

                if (m_MusicOn == false)
                {
                    MusicVolume();
                    if (m_QueuedAmbient != eAmbient.None)
                    {
                        m_PlayOtherAmbient = true;
                        PlayingAmbient = m_QueuedAmbient;
                    }
                    else
                    {
                        m_PlayOtherAmbient = true;
                        m_QueuedAmbient = m_CurrentAmbient;//Just to play the ambient
                    }
                }
                else
                {
                    if (m_QueuedMusic != eMusic.None)
                    {
                        m_PlayOtherMusic = true;
                    }
                    else
                    {
                        m_PlayOtherMusic = true;
                        m_QueuedMusic = m_CurrentMusic;//Just to play the music
                    }

                    if (!m_SoundOn)
                    {
                        m_MusicSource.Stop();
                    }
                }
            }

        }
    }
    /// <summary>
    /// Only takes effect while music is off: `MusicVolume` then mutes the ambient whenever sound is
    /// off.
    /// </summary>
    public bool SoundOnOff
    {

        set
        {
            m_SoundOn = value;
            if (m_MusicOn == true)
            {
                m_MusicState = eMusicState.Music;
            }
            else
            {
                MusicVolume();
                if (value == true)
                {
                    m_MusicState = eMusicState.Ambient;
                }
                else
                {
                    m_MusicState = eMusicState.Off;
                }
            }
        }
    }

    #region Mono Behaviour Functions
    enum eMusicState
    {
        Off,
        Ambient,
        Music
    }
    public override void Awake()
    {
        base.Awake();
        m_MusicSource = GetComponent<AudioSource>();
    }



    void Update()
    {
        // A pending switch for the active kind takes priority over pause fades. Fading at
        // `m_FadeoutSpeed` per second of unscaled time, from volume 1 with speed 1, takes one
        // second before the source stops; a later frame then starts the queued track.
        if ((m_MusicOn && m_PlayOtherMusic) || (!m_MusicOn && m_PlayOtherAmbient))
        {
            if (m_MusicSource.isPlaying)
            {
                m_Volume -= Time.unscaledDeltaTime * m_FadeoutSpeed;
                if (m_Volume > 0f)
                {
                    MusicVolume();
                }
                else
                {
                    m_Volume = 0f;
                    m_MusicSource.Stop();
                }
            }
            else
            {
                PlayQueuedMusic();
            }


            return;
        }

        // fading
        switch (m_PauseState)
        {
            // Pause fades run at twice `m_FadeoutSpeed`, so with speed 1 a fade-in from 0 to
            // volume 1 takes half a second.
            case ePauseState.FaneIn:
                m_Volume += Time.unscaledDeltaTime * (m_FadeoutSpeed * 2.0f);
                if (m_Volume >= m_VolumeMax)
                {
                    m_Volume = m_VolumeMax;
                    m_PauseState = ePauseState.Normal;
                }
                MusicVolume();
                break;

            case ePauseState.FadeOut:
                m_Volume -= Time.unscaledDeltaTime * (m_FadeoutSpeed * 2.0f);
                if (m_Volume <= 0f)
                {
                    m_Volume = 0f;
                    // Pausing keeps the play position, so `PauseMusic(false)` can resume with
                    // `Play`.
                    m_MusicSource.Pause();
                    m_PauseState = ePauseState.Normal;
                }
                MusicVolume();
                break;
        }
    }
    #endregion

    /// <summary>
    /// Needs a queued track other than None for the active kind. The first entry matching the
    /// queued enum supplies clip, loop and volume; with no entries at all, the clip is cleared and
    /// the volume set to 0.
    /// </summary>
    void PlayQueuedMusic()
    {
        if (m_MusicOn)
        {

            if (m_QueuedMusic != eMusic.None)
            {
                m_PauseState = ePauseState.Normal;

                if (m_Musics == null || m_Musics.Length <= 0)
                {
                    // Music ignores `AudioListener.volume`, which `AudioController` sets to 0 when
                    // sound effects are off.
                    m_MusicSource.ignoreListenerVolume = true;
                    m_MusicSource.clip = null;
                    m_MusicSource.loop = false;
                    m_Volume = 0f;
                    m_VolumeMax = m_Volume;
                }
                else
                {
                    int musicCount = m_Musics.Length;
                    Music music = null;
                    for (int i = 0; i < musicCount; i++)
                    {
                        music = m_Musics[i];
                        if (music.m_Music == m_QueuedMusic)
                        {
                            m_MusicSource.ignoreListenerVolume = true;
                            m_MusicSource.clip = music.m_Audio.m_Clip;
                            m_MusicSource.loop = music.m_Audio.m_Loop;
                            m_Volume = music.m_Audio.m_Volume;
                            m_VolumeMax = m_Volume;
                            break;
                        }
                    }
                }

                MusicVolume();
                // Starts half a second later on the DSP clock. Both pending flags are cleared
                // because one start settles a switch of either kind.
                m_MusicSource.PlayScheduled(AudioSettings.dspTime + 0.5f);
                m_CurrentMusic = m_QueuedMusic;
                m_QueuedMusic = eMusic.None;
                m_PlayOtherMusic = false;
                m_PlayOtherAmbient = false;
            }
        }
        else if (m_QueuedAmbient != eAmbient.None)
        {
            m_PauseState = ePauseState.Normal;

            if (m_Ambients == null || m_Ambients.Length <= 0)
            {
                m_MusicSource.ignoreListenerVolume = true;
                m_MusicSource.clip = null;
                m_MusicSource.loop = false;
                m_Volume = 0f;
                m_VolumeMax = m_Volume;
            }
            else
            {
                int musicCount = m_Ambients.Length;
                Ambient music = null;
                for (int i = 0; i < musicCount; i++)
                {
                    music = m_Ambients[i];
                    if (music.m_Ambient == m_QueuedAmbient)
                    {
                        m_MusicSource.ignoreListenerVolume = true;
                        m_MusicSource.clip = music.m_Audio.m_Clip;
                        m_MusicSource.loop = music.m_Audio.m_Loop;
                        m_Volume = music.m_Audio.m_Volume;
                        m_VolumeMax = m_Volume;
                        break;
                    }
                }
            }

            MusicVolume();
            m_MusicSource.PlayScheduled(AudioSettings.dspTime + 0.5f);
            m_CurrentAmbient = m_QueuedAmbient;
            m_QueuedAmbient = eAmbient.None;
            m_PlayOtherAmbient = false;
            m_PlayOtherMusic = false;
        }

    }

    /// <summary>
    /// Fading out ends with `Pause` in `Update`. Resuming starts playback at once and fades in from
    /// the current volume, which is 0 after a finished fade-out.
    /// </summary>
    public void PauseMusic(bool lPause)
    {
        if (m_MusicSource != null)
        {
            if (lPause == true)
            {
                m_PauseState = ePauseState.FadeOut;
            }
            else
            {
                m_MusicSource.Play();
                m_PauseState = ePauseState.FaneIn;
            }
        }
    }

    /// <summary>
    /// With music off the source carries the ambient, which can only be heard while sound is on;
    /// with music on, `m_Volume` is used whatever the sound setting.
    /// </summary>
    void MusicVolume()
    {
        if (!m_MusicOn)
        {
            if (m_SoundOn == true)
            {
                m_MusicSource.volume = m_Volume;
            }
            else
            {
                m_MusicSource.volume = 0f;
            }
        }
        else
        {
            m_MusicSource.volume = m_Volume;
        }
    }


}
