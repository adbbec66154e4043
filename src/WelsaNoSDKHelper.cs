/*
 * Singleton that holds an audio setting, whose Unknown value resolves to GameSettings on the first
 * read, and returns the None operator. Its pause and quit hooks do nothing.
 */
using UnityEngine;

public class WelsaNoSDKHelper : SingletonMonoBehaviour<WelsaNoSDKHelper>
{
    [Header("-Testing-")]
    public string debugOperator;

    [SerializeField]
    private bool debugAudioOverrideEnabled;
    [SerializeField]
    private eAudioSetting debugAudioOverride = eAudioSetting.GameSettings;

    public enum eAudioSetting { Off, On, GameSettings, Unknown }
    private eAudioSetting m_AudioSetting = eAudioSetting.Unknown;
    public eAudioSetting AudioSetting
    {
        get
        {
            // Unknown is replaced through the setter, so the getter never returns Unknown, even
            // after Unknown is assigned.
            if(m_AudioSetting == eAudioSetting.Unknown)
            {
				AudioSetting = eAudioSetting.GameSettings;
            }
            return m_AudioSetting;
        }
        set
        {
            m_AudioSetting = value;
        }
    }

    public class Operators
    {
        public const string None = "None";
        public const string Evaluation = "Evaluation";
        public const string ChinaMobile = "ChinaMobile";
        public const string ChinaTelecom = "ChinaTelecom";
        public const string ChinaUnicom = "ChinaUnicom";
    }
    
    /// <summary>
    /// Returns None regardless of the debugOperator field.
    /// </summary>
    public string GetOperator()
    {
        return Operators.None;
    }

    public void OnApplicationPause( bool pause )
    {
    }

    public void OnApplicationQuit()
    {
    }
}
