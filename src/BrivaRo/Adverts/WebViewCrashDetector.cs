/*
 * Keeps a persisted flag set while an ad interaction runs, so a run that dies before the flag is
 * cleared is detected at the next Start and turns on whitelist filtering. The server drives it:
 * setServerTriggerIndex supplies an index, setCheckFlag arms one check per index not yet seen and
 * persists it, and beginCheck starts a timer that clears the flag after CHECK_DELAY_SECONDS.
 * isWhitelisted answers true unless a crash was detected and a list was given through
 * setWhitelist. A server index of 0 switches the whole mechanism off for the session.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace BrivaRo.Adverts
{
    /// <summary>
    /// Detects system crashes during Android WebView access ad interactions.
    /// </summary>
    public class WebViewCrashDetector : SingletonMonoBehaviour<WebViewCrashDetector>
    {
        private const bool DEFAULT_WHITELIST_RESPONSE = true;
        /// <summary>
        /// Settings key for the boolean that stays true while a check is running; finding it true
        /// in Start means the previous run never reached the clearing step.
        /// </summary>
        private const string CHECK_FLAG_KEY = "CrashCheckActive";
        /// <summary>
        /// Settings key for the last server index that armed a check, so each new server index arms
        /// at most one check across launches.
        /// </summary>
        private const string LOCAL_TRIGGER_INDEX_KEY = "LocalTriggerIndex";
        /// <summary>
        /// A crash within this many seconds of beginCheck leaves the flag set.
        /// </summary>
        private const int CHECK_DELAY_SECONDS = 5;

        /// <summary>
        /// Null until setWhitelist is first called; isWhitelisted treats null as "allow
        /// everything".
        /// </summary>
        private List<string> _whiteList = null;        
        private bool _whitelistActive = false;
        private bool _isDisabledByServer = false;
        /// <summary>
        /// -1 until the server reports; 0 means disabled by the server.
        /// </summary>
        private int _serverTriggerIndex = -1;
        private int _localTriggerIndex = -1;
        /// <summary>
        /// Set by setCheckFlag and consumed by beginCheck, so one arming starts at most one timer.
        /// </summary>
        private bool _checkArmed = false;

        public void Start()
        {
            // Kept across scene loads so the clearing coroutine is not cut short by a scene
            // change.
            DontDestroyOnLoad(gameObject);

            // With no stored value the index is -1, so any positive server index counts as newer.
            if (!User.Instance.GetSetting(LOCAL_TRIGGER_INDEX_KEY, out _localTriggerIndex))
                _localTriggerIndex = -1;

            Debug.Log("WebViewCrashDetector: LocalTriggerIndex is " + _localTriggerIndex);

            bool flagState = false;

            if (User.Instance.GetSetting(CHECK_FLAG_KEY, out flagState))
            {
                if (flagState)
                {
                    Debug.Log("WebViewCrashDetector: Check flag is still set. Crash detected. Hold on to your hats! She's going down!");
                    _whitelistActive = true;
                }
                else
                {
                    Debug.Log("WebViewCrashDetector: Check flag is deactivated. A crash did not occur during a previous check.");
                    _whitelistActive = false;
                }
            }
            else
            {
                // Neither branch runs, so _whitelistActive stays false.
                Debug.Log("WebViewCrashDetector: Check flag was never set. Must be a clean install/data clear/update from 1.02");
            }
        }

        /// <summary>
        /// Splits on '|' and drops the first entry: "x|abc|def" gives ["abc", "def"], and "" gives
        /// an empty list. Entries are kept as given while isWhitelisted lowercases its argument, so
        /// only lowercase entries can match.
        /// </summary>
        public void setWhitelist(string serverFlag)
        {
            if (_whiteList == null)
                _whiteList = new List<string>();

            _whiteList.Clear();
            _whiteList.AddRange(serverFlag.Split('|'));
            _whiteList.RemoveAt(0); // first value is a dummy always
        }

        public void setServerTriggerIndex(int index)
        {
            // Index 0 makes isWhitelisted always return true and blocks setCheckFlag and
            // beginCheck; the persisted flag is cleared so the next launch sees no crash, while
            // the local index 0 is only changed in memory.
            if(index == 0)
            {
                _isDisabledByServer = true;
                _localTriggerIndex = 0;
                _serverTriggerIndex = 0;
                User.Instance.SetSetting(CHECK_FLAG_KEY, false);
                return;
            }

            _serverTriggerIndex = index;

            // A server index newer than the one last armed drops a crash detected under the older
            // index: with local 3 and server 4 filtering turns off and the flag is cleared, and
            // the next setCheckFlag arms with 4.
            if(_serverTriggerIndex > _localTriggerIndex)
            {
                _whitelistActive = false;
                User.Instance.SetSetting(CHECK_FLAG_KEY, false); // if we update the index, then let's not have things broken already                
            }
        }

        public bool isWhitelisted(string item)
        {
            if (_isDisabledByServer)
                return true;

            // The item is lowercased before lookup, so a null item throws only when filtering is
            // active.
            if (_whitelistActive && _whiteList != null)
                return _whiteList.Contains(item.ToLower());
            else
                return true;
        }

        public void setCheckFlag()
        {
            // Example: local -1, server 2 stores local 2, sets the flag and arms; a second call
            // with the same server index does nothing.
            if(_localTriggerIndex < _serverTriggerIndex && !_isDisabledByServer)
            {
                _localTriggerIndex = _serverTriggerIndex;
                User.Instance.SetSetting(LOCAL_TRIGGER_INDEX_KEY, _localTriggerIndex);
                User.Instance.SetSetting(CHECK_FLAG_KEY, true);
                _checkArmed = true;
            }
        }

        public void beginCheck()
        {
            // Does nothing unless setCheckFlag armed a check since the last beginCheck.
            if (_checkArmed && !_isDisabledByServer)
            {
                _checkArmed = false;
                StartCoroutine(delayedFlagCheck());
            }
        }

        IEnumerator delayedFlagCheck()
        {
            // If the app dies during this wait, the flag stays true and the next Start activates
            // the whitelist.
            yield return new WaitForSeconds(CHECK_DELAY_SECONDS);
            User.Instance.SetSetting(CHECK_FLAG_KEY, false);
        }
    }
}
