/*
 * Supplies the game-specific hooks MatchManager calls during matchmaking and a match run: turning
 * raw server configs into MatchConfigBase objects, extra matchmaking data, per-frame match updates
 * and bot opponents. Its virtual methods are defaults meant to be overridden. It also loads
 * profile pictures for an id, either through the Facebook SDK when logged in or by a plain web
 * request, and calls back only on success.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using FuzzNetClient;
using FuzzNetClient.Matchmaking.Core;
using FuzzNetClient.Matchmaking.Matchmaker;
using FuzzNetClient.RealtimeChannel.RealtimeChannelManager;
using Facebook.Unity;

public class MatchmakingUtils : MonoBehaviour
{
    /// <summary>
    /// Fetched lazily by name from the manager, and retried on each access while it is still null.
    /// </summary>
    public AuthenticatedFuzzNetter FuzzNetter
    {
        get 
        {
            if(m_FuzzNetter == null && FuzzNetterManager.Instance != null)
            {
                Debug.Log("Requesting Fuzznetter for MatchmakingUtils.");
                m_FuzzNetter = FuzzNetterManager.Instance.GetFuzzNetter(m_FuzzNetterName);
            }
            return m_FuzzNetter;
        }
    }
    private AuthenticatedFuzzNetter m_FuzzNetter;

    [SerializeField] string m_FuzzNetterName;

    private const string FB_PICTURE_QUERY = "/picture?type=square&height=128&width=128";
    public delegate void PlayerExtrasCallback(bool lSuccess);

    /// <summary>
    /// Wraps each raw config as a MatchConfigBase keyed by the raw config's Category, one per input
    /// in the same order.
    /// </summary>
    public virtual MatchConfigBase[] ParseConfigs(FuzzNetClient.Matchmaking.Matchmaking.MatchmakingConfig[] lConfigs)
    {
        List<MatchConfigBase> lResultList = new List<MatchConfigBase>();

        for(int i = 0; i < lConfigs.Length; i++)
        {
            lResultList.Add(new MatchConfigBase(lConfigs[i].Category, lConfigs[i]));
        }

        return lResultList.ToArray();
    }

    public virtual void GetPlayerExtraData(PlayerData lPlayer, PlayerExtrasCallback lCallback)
    {
    }

    /// <summary>
    /// An empty id returns without calling lCallback; every failure is only logged, so callers get
    /// no call when no picture loads.
    /// </summary>
    public virtual void LoadFbImage(string lFacebookId, System.Action<Texture2D> lCallback)
    {
        if (string.IsNullOrEmpty(lFacebookId))
            return;

        if(FacebookLoginManager.Singleton.IsLoggedIn())
        {
            _LoadPictureFromFacebook(lFacebookId, lCallback);
        }
        else
        {
            string lUrl = string.Format("http://graph.facebook.com/{0}/picture?type=square&height=128&width=128", lFacebookId);
            StartCoroutine(_LoadPictureFromWeb(lUrl, lCallback));
        }
    }
    void _LoadPictureFromFacebook(string lFacebookId, System.Action<Texture2D> lCallback)
    {
        if (string.IsNullOrEmpty(lFacebookId))
            return;

        FB.API(lFacebookId + FB_PICTURE_QUERY, HttpMethod.GET, delegate (IGraphResult lResult)
        {
            if (lResult.Texture != null)
            {
                Debug.LogWarning("Loaded profile pictuire for ID: " + lFacebookId);
                lCallback(lResult.Texture);
            }
            else
            {
                Debug.LogError("Loaded null profile texture for facebook user id: " + lFacebookId);
            }
        });
    }
    
    /// <summary>
    /// The coroutine resumes when the request finishes, and the texture is passed on only if there
    /// was no error and a texture came back.
    /// </summary>
    IEnumerator _LoadPictureFromWeb(string lUrl, System.Action<Texture2D> lCallback)
    {
        WWW www = new WWW(lUrl);

        yield return www;

        if (www.error == null && www.texture != null)
        {
            Debug.LogWarning("Loaded profile pictuire from url: " + lUrl);
            lCallback(www.texture);
        }
        else
        {
            Debug.LogError("Loaded null profile texture for facebook user id: " + lUrl);
        }
    }

    public virtual void OnMatchStarted(OneOnOneData lActiveMatch)
    {
    }

    /// <summary>
    /// called every frame by the match manager clock watcher until return is false
    /// </summary>
    /// <returns>false to stop 1v1 run</returns>
    public virtual bool OnActiveMatchUpdate(OneOnOneData lActiveMatch)
    {
        // Both players are updated before any checks, so state changes from this frame are seen
        // below.
        lActiveMatch.mPlayer.Update();
        lActiveMatch.mOpponent.Update();

        if (lActiveMatch.mPlayer.State == OneOnOnePlayerBase.PlayerState.Running)
        {
            // The disconnect warning is driven only while the local player is running; in other
            // states it is left as it is.
            MatchManager.Instance.SetDisconnectWarningVisible(!lActiveMatch.LocalPlayerConnected);    
        }

        // Only a remote opponent depends on the realtime channel; an unstable channel calls the
        // breakdown hook and stops the clock loop.
        if (lActiveMatch.mOpponent is OneOnOneRemotePlayer && !lActiveMatch.RealtimeChannelStable)
        {
            OnRealtimeChannelBreakdown();

            return false;
        }

        return true;
    }

    public virtual void OnMatchEnded(OneOnOneData lActiveMatch)
    {
    }

    /// <summary>
    /// The default opponent for bot matches is a mirror bot, passed synchronously.
    /// </summary>
    public virtual void GetBotOpponent(MatchConfigBase lConfig, OneOnOneData lCurrentData, System.Action<OneOnOnePlayerBase> lCallback)
    {
        if (lCallback != null)
        {
            lCallback(new OneOnOneMirrorBot());
        }
    }

    public virtual void GetTutorialOpponent(MatchConfigBase lConfig, OneOnOneData lCurrentData, System.Action<OneOnOnePlayerBase> lCallback)
    {
        if (lCallback != null)
        {
            lCallback(new OneOnOneMirrorBot());
        }
    }

    /// <summary>
    /// The opponent of a received challenge; a mirror bot by default.
    /// </summary>
    public virtual void GetChallengeBotOpponent(MatchConfigBase lConfig, OneOnOneData lCurrentData, FuzzNetClient.Challenge.Core.Challenge lChallenge, System.Action<OneOnOnePlayerBase> lCallback)
    {
        if (lCallback != null)
        {
            lCallback(new OneOnOneMirrorBot());
        }
    }

    /// <summary>
    /// The default sends an empty dictionary of extra matchmaking data.
    /// </summary>
    public virtual Dictionary<string, object> GetMatchmakingDataDict()
    {
        return new Dictionary<string, object>();
    }

    /// <summary>
    /// Empty by default; called by OnActiveMatchUpdate just before it returns false on a channel
    /// breakdown.
    /// </summary>
    protected virtual void OnRealtimeChannelBreakdown() { }
}
