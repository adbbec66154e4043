using UnityEngine;
using System.Collections;

/// <summary>
/// A Singleton Monobehavior enabling video recording and sharing across the game via the Everyplay SDK
/// and UI, so that other parts of the game can record without repeating similar code.
/// </summary>
public class HugoVideoRecorder : SingletonMonoBehaviour<HugoVideoRecorder> {

    public bool resumeRecordingOnAppResume = false;
    private System.Action _shareCallback = null;
    private bool m_EveryPlayEnabled = true;

    #region MonoBehaviors

    private void Start() {

        // Kept across scene loads only when this object is a scene root, since DontDestroyOnLoad
        // applies to root objects.
        if (this.transform == this.transform.root) {
            UnityEngine.Object.DontDestroyOnLoad(this.gameObject);
        }

        IsReadyToRecord = false;
        IsRecording = false;
        IsPaused = false;

        StartCoroutine(_Init());
    }

    /// <summary>
    /// Yielding a frame in order to allow the majority of the game to initialze before verifying anything about
    /// the current settings.
    /// </summary>
    private IEnumerator _Init() {;  

        // Wait for a frame to pass, giving enough time to ensure rest of systems init first
        yield return 0;

        // Now load the Everyplay Settings and verify that it should be used.
        EveryplaySettings lSettings = (EveryplaySettings)Resources.Load("EveryplaySettings");
        // Everyplay is used only when its settings asset loads and is both enabled and valid;
        // otherwise EVERYPLAY_ENABLED stays false and every public method returns early.
        if (lSettings != null && lSettings.IsEnabled && lSettings.IsValid) {
            EVERYPLAY_ENABLED = true;

            // Register our pause handler so we can deal with application pausing
            GameController.Instance.PauseCallback += ApplicationPause;

            // We want to know when everyplay is ready to record
            Everyplay.ReadyForRecording += _OnReadyForRecording;

            // Register for a callback when the everyplay share dialog is closed
            Everyplay.WasClosed += _ShareDialogClosed;

            // Lets kick-start everyplay up!
            Everyplay.Initialize();
            // Must run after Initialize; recording is then not offered on single-core devices.
            Everyplay.SetDisableSingleCoreDevices(true);

            // Removing first keeps the upload handler from being registered twice.
            Everyplay.UploadDidComplete -= _OnUploadCompelte;
            Everyplay.UploadDidComplete += _OnUploadCompelte;
        }
    }



    public bool IsReadyToRecord { get; private set; }

    /// <summary>
    /// Determine if we're currently recording
    /// </summary>
    public bool IsRecording { get; private set; }

    /// <summary>
    /// Determines if those recordings are currently paused.
    /// </summary>
    public bool IsPaused { get; private set; }

    /// <summary>
    /// Determine if everyplay is supported.
    /// </summary>
    public bool IsEveryplaySupported { get { return EVERYPLAY_ENABLED && Everyplay.IsRecordingSupported(); } }

    /// <summary>
    /// A method to handle PauseCallbacks from the game controller.
    /// </summary>
    /// <param name="lPauseState">L pause state.</param>
    private void ApplicationPause(bool lPauseState) {

        _DebugLog("ApplicationPause() called with state: " + lPauseState);

        if (lPauseState) {
            // Pause recording on application stoping
            PauseRecording();
        } else {
            // If we are set to resume recording, do it; otherwise we just stay paused and do nothing
            if (resumeRecordingOnAppResume) {
                // Recording resumes after a pause only when resumeRecordingOnAppResume is set;
                // otherwise it stays paused until resumed by other code.
                ResumeRecording();
            }
        }
    }

    private void OnDestroy() {
        _DebugLog("Destroying VideoRecording object");
    }

    #endregion

    #region EveryPlay_TEST

    // ================ EVERYPLAY DEBUG METHODS
    /// <summary>
    /// Debug Function to verify that we can start a recording
    /// </summary>
    public void EveryplayTestStart() {
        StartRecording();
    }

    /// <summary>
    /// Debug Function to stop the test recording and show the sharing modal.
    /// </summary>
    public void EveryplayTestStop() {
        StopRecording(_TestCallback);

    }
    /// <summary>
    /// Callback method from EveryplayTestStop, called once the share dialog has closed.
    /// </summary>
    void _TestCallback() {
        _DebugLog("Share dialog has closed");
    }

    #endregion

    #region Recording and States

    /// <summary>
    /// Start a recording, if supported and not already recording
    /// </summary>
    public void StartRecording() {
        // Does nothing unless Everyplay is enabled and recording is supported.
        if (!IsEveryplaySupported) {
            return;
        }

        _DebugLog("StartRecording() called.");

        // Check if we can record before going any further
        if (Everyplay.IsRecordingSupported()) {
            // IsRecording becomes true only once _RecordWhenReady starts, so a second call while
            // waiting for readiness starts a second coroutine.
            if (IsRecording) {
                _DebugLog("Everyplay is already recording, can only make one recording at a time.");
                return;
            }

            _DebugLog("Attempting to start recording with everplay");

            // Start the recording sequence
            StartCoroutine("_RecordWhenReady");
        } else {
            _DebugLogWarning("Unable to start recording, device is not supported");
        }
    }

    /// <summary>
    /// Pause the current recording if it has not already been paused
    /// </summary>
    public void PauseRecording() {
        if (!IsEveryplaySupported) {
            return;
        }

        if (IsPaused) {
            _DebugLog("PauseRecording() called - Active recording already paused.");
            return;
        }

        if (IsRecording) {
            Everyplay.PauseRecording();
            IsPaused = true;
            _DebugLog("PauseRecording() called - Current recording has been paused.");
        } else {
            _DebugLog("PauseRecording() called - No active recording to pause.");
        }
    }

    /// <summary>
    /// Resume the current recording if it is paused.
    /// </summary>
    public void ResumeRecording() {
        if (!IsEveryplaySupported) {
            return;
        }

        _DebugLog("ResumeRecording() called");

        // Check if we are recording, but paused
        if (IsPaused) {
            Everyplay.ResumeRecording();
            IsPaused = false; // -> towards unpaused
            // Resume only happens from a paused recording, so IsRecording is set again for
            // consistency.
            IsRecording = true;
            _DebugLog("ResumeRecording() called - Current recording has been resumed.");
        } else {
            _DebugLog("ResumeRecording() called - No active recording to resume.");
        }
    }

    /// <summary>
    /// Starts a new recording when there is no active recording, or resumes the current one if it is paused.
    /// </summary>
    public void ResumeOrRestartRecording() {
        if (!IsEveryplaySupported) {
            return;
        }

        // Check state to determine if we want to just start a new recording,
        // Or just unpause the current one.
        if (!IsRecording) {
            _DebugLog("ResumeOrRestartRecording() called - No active recording, starting new recording.");
            StartRecording();
        } else if (IsPaused) {
            _DebugLog("ResumeOrRestartRecording() called - Current recording is paused, resuming.");
            ResumeRecording();
        } else {
            // Reached only when recording is active and not paused, so nothing is changed.
            _DebugLog("ResumeOrRestartRecording() called - Unable to handle request, Everyplay reports recording and unpaused.");
        }
    }

    /// <summary>
    /// Stops recording and, if a share callback is given, shows the sharing modal. Setting _shareCallback to lShareCallback
    /// means the callback is called once the share modal has closed, from _ShareDialogClosed().
    /// Without an active recording the callback is called right away.
    /// </summary>
    /// <param name="lShareCallback"></param>
    public void StopRecording(System.Action lShareCallback = null) {
        // Check if were supported to stop a recording in the first place.
        if (!IsEveryplaySupported) {
            // When Everyplay is not in use, the share callback is called right away.
            if (lShareCallback != null) {
                lShareCallback();
            }
            return;
        }

        _DebugLog("StopRecording() called.");

        // Stop the current recording process if it is still trying to start
        StopCoroutine("_RecordWhenReady");

        // Check to see if we are actively recording, and then attempt to stop the recording
        if (IsRecording) {

            _DebugLog("Stopping Everyplay Recording");

            // Stop everyplay recording
            Everyplay.StopRecording();

            // Populate metadata
            _DebugLog("Populating metadata for recording");
            // Metadata is set after stopping; it is read from the UI singleton's score and
            // distance.
            Everyplay.SetMetadata("Score", SingletonMonoBehaviour<UI>.Instance.m_Score);
            Everyplay.SetMetadata("Distance", SingletonMonoBehaviour<UI>.Instance.m_Distance);

            // Check if we also wish to share this, and keep the callback delegate for when the modal closes
            if (lShareCallback != null) {
                // The callback is held until Everyplay reports the dialog closed; a later share
                // replaces any callback still pending.
                _shareCallback = lShareCallback;

                // Show sharing modal
                Everyplay.ShowSharingModal();
            }

            IsRecording = false;
            IsPaused = false;
        } else {
            // We are not recording, but we should call the callback that we were requested to
            _DebugLog("No active recording, calling the callback if provided.");

            if (lShareCallback != null) {
                lShareCallback();
            }
        }
    }

    /// <summary>
    /// Show the sharing modal for the last recording, calling the callback once it closes.
    /// </summary>
    /// <param name="lShareCallback"></param>
    public void ShareLastRecording(System.Action lShareCallback = null) {
        if (!IsEveryplaySupported) {
            return;
        }
        // Replaces any pending callback; a null argument clears it.
        _shareCallback = lShareCallback;
        Everyplay.ShowSharingModal();
    }

    /// <summary>
    /// Show the sharing modal for the last recording without a callback.
    /// </summary>
    public void ShowLastReplay() {
        if (!IsEveryplaySupported) {
            return;
        }
        _shareCallback = null;
        Everyplay.ShowSharingModal();
    }

    /// <summary>
    /// Show the game's replay feed in Everyplay.
    /// </summary>
    public void WatchReplays() {
        if (!IsEveryplaySupported) {
            return;
        }
        Everyplay.ShowWithPath("/feed/game");
    }

    /// <summary>
    /// Add or remove the Everyplay test buttons
    /// </summary>
    /// <param name="lState"></param>
    private void ToggleTestScreen(bool lState) {
        if (!IsEveryplaySupported) {
            return;
        }
        if (lState) {
            Everyplay.AddTestButtons(this.gameObject);
        } else {
            Everyplay.RemoveTestButtons(this.gameObject);
        }
    }

    #endregion

    #region EveryPlay_IEnumerators

    /// <summary>
    /// IEnumerator that waits for everyplay to determine that is ready to record, then starts recording.
    /// </summary>
    private IEnumerator _RecordWhenReady() {
        _DebugLogWarning("Will record as soon as flagged ready by everyplay.");

        // Hold the coroutein up until we're ready to record
        while (!IsReadyToRecord) {
            yield return null;
        }

        _DebugLog("Started Everyplay Recording");

        // Each recording is limited to one minute.
        Everyplay.SetMaxRecordingMinutesLength(1);

        // Start our recording
        Everyplay.StartRecording();

        IsRecording = true;
        IsPaused = false;

        yield break;
    }

    #endregion

    #region Emergency_EVERYPLAY_CALLBACKS

    /// <summary>
    /// Callback from Everyplay reporting whether it is ready to record.
    /// </summary>
    private void _OnReadyForRecording(bool lEnabled) {
        // Readiness is forced false when the device does not support Everyplay or recording,
        // whatever lEnabled says.
        _DebugLog("Everyplay reports ready to record: " + lEnabled);

        //  Check if we're supposed to be allowed to record.
        if (Everyplay.IsSupported() == false || Everyplay.IsRecordingSupported() == false) {

            IsReadyToRecord = false;
            _DebugLogWarning("Everyplay not supported.");
            return;
        } else {
            IsReadyToRecord = lEnabled;
        }
    }


    /// <summary>
    /// Called when the everyplay share dialog has closed; calls and clears the pending share callback.
    /// </summary>
    private void _ShareDialogClosed() {
        // The callback is cleared after it runs, so each close calls it at most once.
        if (_shareCallback != null) {
            _shareCallback();
            _shareCallback = null;
        }
    }

    /// <summary>
    /// Log those interesting VideoUploads on our end!
    /// </summary>
    /// <param name="lVideoID">L video I.</param>
    private void _OnUploadCompelte(int lVideoID) {
        if(MetricsManager.Instance!=null)
            MetricsManager.LogEvent("EveryplayVideoUploaded", false, true);
    }

    /// <summary>
    /// Wrapper around MoonBug Log with Everyplay pre-pended.
    /// </summary>
    /// <param name="lMessage">L message.</param>
    private void _DebugLog(string lMessage) {
        MoonBug.Log(string.Format("[Everyplay] {0}", lMessage));
    }

    /// <summary>
    /// Same, but logged as a warning
    /// </summary>
    /// <param name="lMessage">L message.</param>
    private void _DebugLogWarning(string lMessage) {
        MoonBug.LogWarning(string.Format("[Everyplay] {0}", lMessage));
    }

    #endregion

    #region PROPERTIES
    private static bool EVERYPLAY_ENABLED = false;

    #endregion

}
