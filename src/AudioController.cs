/*
 * Decides whether sound effects and music are on and pushes that state to `MusicBehaviour` and the
 * `AudioListener`. Each getter first obeys the `WelsaNoSDKHelper` `AudioSetting`, where Off and On
 * override everything. Otherwise it uses a cached value loaded once from the User setting,
 * defaulting to true when nothing is stored. Music changes made while the pause menu is active are
 * held back until `Update` sees the menu closed.
 */
using UnityEngine;

public class AudioController : SingletonMonoBehaviour<AudioController>
{
    /// <summary>
    /// Null until first read or set; once filled, a cached copy of the stored User setting.
    /// </summary>
    private bool? _sfxEnabled;
    private bool? _musicEnabled;
    bool _refreshMusicSettings = false;
    public bool sfxEnabled
    {
        get
        {
            switch (SingletonMonoBehaviour<WelsaNoSDKHelper>.Instance.AudioSetting)
            {
                case WelsaNoSDKHelper.eAudioSetting.Off:
                    return false;
                case WelsaNoSDKHelper.eAudioSetting.On:
                    return true;
                case WelsaNoSDKHelper.eAudioSetting.GameSettings:
                default:
                    if (!_sfxEnabled.HasValue)
                    {
                        bool setSetting;
                        if (SingletonMonoBehaviour<User>.Instance.GetSetting("Sound", out setSetting))
                        {
                            _sfxEnabled = setSetting;
                        }
                        else
                        {
                            _sfxEnabled = true;
                        }
                    }
                    return _sfxEnabled.Value;
            }

        }

        // The first assignment always writes, because a null cache differs from any bool; the
        // value is saved under Sound and then applied.
        set
        {
            if (_sfxEnabled != value)
            {
                _sfxEnabled = value;
                SingletonMonoBehaviour<User>.Instance.SetSetting("Sound", _sfxEnabled.Value);
                OnSfxChanged();
            }
        }
    }

    /// <summary>
    /// The getter reads the stored setting directly, ignoring both the cache and `AudioSetting`.
    /// The setter changes only the cache and applies it, leaving the saved setting as it was.
    /// </summary>
    public bool sfxEnabledTemp
    {
        get
        {
            bool temp;
            if (SingletonMonoBehaviour<User>.Instance.GetSetting("Sound", out temp))
            {
                return temp;
            }
            else
                return true;
        }
        set
        {
            _sfxEnabled = value;
            OnSfxChanged();
        }

    }

    public bool musicEnabled
    {
        get
        {
            switch (SingletonMonoBehaviour<WelsaNoSDKHelper>.Instance.AudioSetting)
            {
                case WelsaNoSDKHelper.eAudioSetting.Off:
                    return false;
                case WelsaNoSDKHelper.eAudioSetting.On:
                    return true;
                case WelsaNoSDKHelper.eAudioSetting.GameSettings:
                default:
                    if (!_musicEnabled.HasValue)
                    {
                        bool setSetting;
                        if (SingletonMonoBehaviour<User>.Instance.GetSetting("Music", out setSetting))
                        {
                            _musicEnabled = setSetting;
                        }
                        else
                        {
                            _musicEnabled = true;
                        }
                    }
                    return _musicEnabled.Value;
            }
        }

        set
        {
            // Forcing GameSettings first makes the getter, which `OnMusicChanged` reads, report
            // the user's choice rather than an On or Off override.
            SingletonMonoBehaviour<WelsaNoSDKHelper>.Instance.AudioSetting = WelsaNoSDKHelper.eAudioSetting.GameSettings;
            if (_musicEnabled != value)
            {
                _musicEnabled = value;
                SingletonMonoBehaviour<User>.Instance.SetSetting("Music", _musicEnabled.Value);
                OnMusicChanged();
            }

        }
    }
    /// <summary>
    /// Applies the setting at once when the pause menu is closed; otherwise it sets
    /// `_refreshMusicSettings` so `Update` applies it later.
    /// </summary>
    void OnMusicChanged()
    {
        if (!SingletonMonoBehaviour<PauseMenu>.Instance.IsActive())
        {
            SingletonMonoBehaviour<MusicBehaviour>.Instance.OnOff = musicEnabled;
            return;
        }
        _refreshMusicSettings = true;

    }

    void Update()
    {
        if (_refreshMusicSettings && !SingletonMonoBehaviour<PauseMenu>.Instance.IsActive())
        {
            _refreshMusicSettings = false;
            SingletonMonoBehaviour<MusicBehaviour>.Instance.OnOff = musicEnabled;
        }
    }

    /// <summary>
    /// Setting `AudioListener.volume` to 0 silences sources that follow it. The music source sets
    /// `ignoreListenerVolume`, so it is sent the flag separately.
    /// </summary>
    void OnSfxChanged()
    {
        bool sfxOn = sfxEnabled;
        SingletonMonoBehaviour<MusicBehaviour>.Instance.SoundOnOff = sfxOn;
        AudioListener.volume = sfxOn ? 1 : 0;
    }

    /// <summary>
    /// Pushes the starting settings to `MusicBehaviour` and the listener.
    /// </summary>
    public void Start()
    {
        OnMusicChanged();
        OnSfxChanged();
    }


}
