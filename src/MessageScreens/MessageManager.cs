/*
 * Queues requests for pop-up messages by type name and decides when, and in which screen space,
 * one of them is shown. CreateMessage checks a type against the MessagePriorities list and adds it
 * to a queue that holds one request per type. When nothing is active, Update takes the top
 * screen's space and TryPrepareNextMessage walks the types in list order, applies tutorial, time,
 * run, visit and per-space count gates, then moves one message to the active list. Closing that
 * panel ends the message and stamps the close time in user settings for later blackout checks.
 */
#define MESSAGE_MGR_LOG

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.Serialization;

namespace MessageScreens
{
    /// <summary>
    /// A single instance, reached through SingletonMonoBehaviour&lt;MessageManager&gt;.Instance as
    /// MessageData.messagePriorityRef does. Start builds m_MsgSpaces, so space lookups rely on
    /// Start having run first.
    /// </summary>
    public class MessageManager : SingletonMonoBehaviour<MessageManager>
    {
        /// <summary>
        /// Static state for the test window; DrawDebugWindow draws its contents only when the
        /// window id it is handed matches id.
        /// </summary>
        private static DebugWindow debugWin = new DebugWindow();

        /// <summary>
        /// FormerlySerializedAs keeps inspector values saved under the old field name. The list
        /// index is the priority: index 0 is tried first. TryUpdateServerOverrides can replace the
        /// whole list with a reordered one.
        /// </summary>
        [FormerlySerializedAs("MessageTypes")]
        public List<MessageTypeData> MessagePriorities;

        /// <summary>
        /// Space definitions set in the inspector; Start wraps each one in a MessageSpaceModel at
        /// the same index.
        /// </summary>
        public MessageSpaceData[] m_MsgSpaceData;
        /// <summary>
        /// Runtime counters per space; null until Start calls CreateMessageSpacesFromData.
        /// </summary>
        private MessageSpaceModel[] m_MsgSpaces;
        /// <summary>
        /// Pending requests, at most one per type name, because CreateMessage drops a second
        /// request for a type that is already queued.
        /// </summary>
        private List<MessageData> _messageQueue = new List<MessageData>();
        /// <summary>
        /// Messages taken out of the queue and handed to a panel; while this list is non-empty,
        /// Update shows nothing new. Entries leave when their panel is disabled, when a delayed
        /// show is aborted, or when TestMessage clears them.
        /// </summary>
        private List<MessageData> _activeMessages = new List<MessageData>();
        /// <summary>
        /// False means server overrides still need applying. It is set true only once config data
        /// was actually found, and reset whenever the config reports new values.
        /// </summary>
        private bool m_CheckedServerOverrides = false;
        /// <summary>
        /// Type name chosen in the test window; while set, TryPrepareNextMessage only considers
        /// that type and ReadyToDisplayMessage skips its time, run and visit gates.
        /// </summary>
        private string debugPrioritisePanel = null;
        private bool m_TutorialComplete = false;

        /// <summary>
        /// Linear search returning the first entry with an exactly equal name, or null.
        /// TryUpdateServerOverrides uses it to edit the same data object that the matching
        /// MessageSpaceModel holds.
        /// </summary>
        public MessageSpaceData FindMsgSpaceData(string lSpaceName)
        {
            for (int i = 0; i < m_MsgSpaceData.Length; i++)
            {
                if (m_MsgSpaceData[i].m_SpaceName == lSpaceName)
                {
                    return m_MsgSpaceData[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Same lookup over the runtime models, returning null for an unknown name.
        /// </summary>
        public MessageSpaceModel FindMsgSpace(string lSpaceName)
        {
            for (int i = 0; i < m_MsgSpaces.Length; i++)
            {
                if (m_MsgSpaces[i].SpaceName == lSpaceName)
                {
                    return m_MsgSpaces[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Binds a message type to one presentation space and the panel that displays it there; a
        /// type can list several of these.
        /// </summary>
        [Serializable]
        public class ScreenData
        {
            public bool enabled;
            public string presentationSpaceName;
            public string messagePanelName;
            /// <summary>
            /// Seconds; when above zero, TryShowMessage waits this long before showing the screen.
            /// </summary>
            public float showDelay;
            /// <summary>
            /// When false, ReadyToDisplayMessage refuses the message while the space's VisitCount
            /// is 1 or less.
            /// </summary>
            public bool showOnFirstVisit = true;
        }

        /// <summary>
        /// Gate read by TryPrepareNextMessage; only SetTutorialComplete changes it.
        /// </summary>
        public bool TutorialComplete
        {
            get { return m_TutorialComplete; }
        }

        /// <summary>
        /// Subscribes to panel events before any message can become active, so the closing of a
        /// message panel is always seen by UIPanelDisabled.
        /// </summary>
        public void Start()
        {
            SingletonMonoBehaviour<UI>.Instance.OnPanelEnabled += UIPanelEnabled;
            SingletonMonoBehaviour<UI>.Instance.OnPanelDisabled += UIPanelDisabled;
            CreateMessageSpacesFromData();

            // Clearing the flag makes the next MarkSpaceAsVisited read the server overrides again
            // from the refreshed config.
            HTR2GlobalConfig.Instance.OnValuesUpdated += delegate
            {
                m_CheckedServerOverrides = false;
                DebugLog("[MessageMgr] Updated values from server pending.");
        };

            // Validation only: each named panel is looked up once and a missing one is logged.
            // Nothing is removed, so CreateMessage will log for that panel again later.
            for (int myI = 0; myI < MessagePriorities.Count; myI++)
            {
                MessageTypeData messagePriorityType = MessagePriorities[myI];
                for (int i = 0; i < messagePriorityType.screenData.Count; i++)
                {
                    ScreenData screenData = messagePriorityType.screenData[i];
                    if (!string.IsNullOrEmpty(screenData.messagePanelName))
                    {
                        UIPanel messageUIPanel =
                            SingletonMonoBehaviour<UI>.Instance.GetPanel(screenData.messagePanelName);
                        if (messageUIPanel == null)
                        {
                            Debug.LogError(
                                string.Format(
                                    "[MessageMgr] Could not find message panel with name: {0} for space: {1} in messageType:{2}",
                                    screenData.messagePanelName, screenData.presentationSpaceName,
                                    messagePriorityType.typeName));
                        }
                    }
                }
            }
        }

        private void CreateMessageSpacesFromData()
        {
            // One model per data entry, in the same order. The model stores a reference to the
            // data object, so a server change to m_MaxMessagesPerSpace reaches the model's limit
            // check.
            m_MsgSpaces = new MessageSpaceModel[m_MsgSpaceData.Length];
            for (int i = 0; i < m_MsgSpaceData.Length; i++)
            {
                m_MsgSpaces[i] = new MessageSpaceModel(m_MsgSpaceData[i]);
            }
        }

        /// <summary>
        /// Closing a message panel finishes every active message that was shown on it.
        /// </summary>
        private void UIPanelDisabled(UIPanel pPanel)
        {
            int i = _activeMessages.Count;
            {
                // Walks backwards so RemoveAt does not shift entries that are still to be visited.
                while (--i >= 0)
                {
                    // messagePanelName is filled in by TryPrepareNextMessage when the message
                    // became active, so only messages that were actually shown can match here.
                    if (_activeMessages[i].messagePanelName == pPanel.name)
                    {
                        // Stores the close time as milliseconds since the Unix epoch under "MM_"
                        // plus the type name; ReadyToDisplayMessage reads this key back for the
                        // displayBlackout check.
                        SingletonMonoBehaviour<User>.Instance.SetSetting("MM_" + _activeMessages[i].messageTypeName,
                            (long) DateTime.UtcNow.Subtract(new DateTime(1970, 01, 01, 0, 0, 0, DateTimeKind.Utc))
                                .TotalMilliseconds);
                        _activeMessages.RemoveAt(i);
                    }
                }
            }
        }

        private void UIPanelEnabled(UIPanel pPanel)
        {
        }

        public void CreateMessage(string pMessageTypeName)
        {
            CreateMessage(pMessageTypeName, null);
        }

        /// <summary>
        /// Rejects unknown or disabled types, passes the message to each enabled screen entry's
        /// panel through MessageSetup, and queues it only if at least one panel accepted it.
        /// </summary>
        public void CreateMessage(string pMessageTypeName, object pMessageData)
        {
            MessageTypeData messagePriority = MessagePriorities.Find(t => t.typeName == pMessageTypeName);
            if (messagePriority == null)
            {
                Debug.LogError("[MessageManager] Unknown messageType: " + pMessageTypeName);
                return;
            }

            if (messagePriority.disabled)
            {
                Debug.Log("[MessageManager] ignored disabled messageType: " + pMessageTypeName);
                return;
            }

            // messagePanelName stays null here; it is set only when a space is chosen at show
            // time.
            MessageData message = new MessageData {messageTypeName = pMessageTypeName, messageData = pMessageData};
            bool delegateFound = false;
            // Every enabled entry gets MessageSetup, not just the first, because the space that
            // will show the message is not known yet.
            for (int i = 0; i < messagePriority.screenData.Count; i++)
            {
                if (messagePriority.screenData[i].enabled)
                {
                    if (!string.IsNullOrEmpty(messagePriority.screenData[i].messagePanelName))
                    {
                        IMessage message_interface = GetMessageInterface(messagePriority.screenData[i].messagePanelName);
                        if (message_interface != null)
                        {
                            message_interface.MessageSetup(message);
                            delegateFound = true;
                        }
                        else
                        {
                            Debug.LogError("Expected panel:" + messagePriority.screenData[i].messagePanelName +
                                           " to implement IMessage interface to handle message.");
                        }
                    }
                    else
                    {
                        Debug.LogError(
                            string.Format(
                                "[MessageMgr] Expected non-empty messagepanel name in ScreenData for space: {0} for messageType: {1}",
                                messagePriority.screenData[i].presentationSpaceName, messagePriority.typeName));
                    }
                }
            }

            if (!delegateFound)
            {
                Debug.LogError("Expected a panel implementing IMessage interface to handle message. Ignoring message: " +
                               pMessageTypeName);
                return;
            }

            // The duplicate check runs after MessageSetup, so the panels have already received
            // this call's data even when the request is then dropped.
            foreach (MessageData pendingMessage in _messageQueue)
            {
                if (pendingMessage.messageTypeName == pMessageTypeName)
                {
                    return; // ignore as already queued
                }
            }
            _messageQueue.Add(message);
        }

        public bool IsDebugMessagePending
        {
            get { return debugPrioritisePanel != null; }
        }

        /// <summary>
        /// Runs each frame. At most one message is active at a time, and the target space comes
        /// from whichever screen is on top.
        /// </summary>
        public void Update()
        {
            // Don't do any updates when messages are active on screen 
            if (_activeMessages.Count > 0)
            {
                return;
            }

            // Don't do any checks when no messages are in the queue.
            if (_messageQueue.Count == 0)
            {
                return;
            }

            // Don't do any messages if UI Screen isn't in an accepting state.
            if (UIScreenBase.TopScreen == null)
            {
                return;
            }

            // Screens that do not implement IMessageManagerSpace never host messages.
            IMessageManagerSpace screen = UIScreenBase.TopScreen as IMessageManagerSpace;
            if (screen == null)
            {
                return;
            }

            if (!screen.AllowMessageManagerMessages)
            {
                return;
            }

            // The result is ignored; if nothing qualifies, the queue is simply tried again next
            // frame.
            TryShowMessage(screen.MessageManagerSpaceName);
        }

        /// <summary>
        /// Chooses and activates the next message for the named space, then shows its screen now or
        /// after showDelay. True means a message was activated, even when showing it is deferred.
        /// </summary>
        public bool TryShowMessage(string lSpaceName)
        {
            MessageSpaceModel space = FindMsgSpace(lSpaceName);
            MessageData message;
            if (space != null && TryPrepareNextMessage(space, out message))
            {
                // Uses the priority reference set during preparation; the enabled entry for this
                // space was already found non-null there.
                ScreenData screenData = message.messagePriorityRef.FindScreenData(lSpaceName);
                if (screenData.showDelay > 0)
                {
                    // The message is already in _activeMessages, so Update stays blocked during
                    // the wait. The string names DelayedShowPanelCallback, so the two must stay in
                    // step.
                    this.InvokeFF("DelayedShowPanelCallback", screenData.showDelay, message);
                }
                else
                {
                    message.GetUIScreen().ShowMenu();
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Use this to prepare a message so you can get information about the UIScreen handling it
        /// </summary>
        /// <param name="messageSpaceName"></param>
        /// <returns></returns>
        public bool TryPrepareNextMessageScreen(string messageSpaceName, out UIScreen screenToShow)
        {
            // Unlike TryShowMessage this shows nothing, yet the message is still moved to the
            // active list and counted for its space. The caller must show the returned screen, and
            // Update stays blocked until that panel is disabled.
            MessageSpaceModel space = FindMsgSpace(messageSpaceName);
            if(space == null)
            {
                Debug.LogError("[MessageMgr] Unknown message space name:" + messageSpaceName);
                screenToShow = null;
                return false;
            }

            MessageData message;
            if (TryPrepareNextMessage(space, out message))
            {
                screenToShow = message.GetUIScreen();
                return true;
            }

            screenToShow = null;
            return false;
        }

        /// <summary>
        /// Scans MessagePriorities from startingIndex up to length and, for each type, scans the
        /// queue in order. The first queued message that passes every gate and has a reachable
        /// IMessage is activated and true is returned; otherwise messageData is null and the result
        /// is false.
        /// </summary>
        private bool TryPrepareNextMessage(MessageSpaceModel lMessageSpace, out MessageData messageData)
        {
            if (_messageQueue.Count > 0)
            {
                int startingIndex = 0;
                int length = MessagePriorities.Count;

                if (IsDebugMessagePending)
                {
                    // Restricts the scan to the debug type alone. Example: if that type sits at
                    // index 3, startingIndex 3 and length 4 give a single pass with i = 3.
                    startingIndex = MessagePriorities.FindIndex(t => t.typeName == debugPrioritisePanel);
                    if (startingIndex != -1)
                    {
                        length = startingIndex + 1; // Terminate going to other priorities after our debug 
                    }
                    else
                    {
                        DebugUtil.LogError("[MessageManager] Unrecognised debugPrioritisePanel:" + debugPrioritisePanel);
                        // An unknown debug name is dropped and the scan falls back to the whole
                        // list.
                        startingIndex = 0;
                        debugPrioritisePanel = null;
                    }
                }

                // Go in order of highest to lowest priority
                for (int i = startingIndex; i < length; i++)
                {
                    // A pending debug request lifts the tutorial gate for every type it reaches,
                    // which with the narrowed range is only the debug type.
                    bool overrideTutorial = IsDebugMessagePending || MessagePriorities[i].allowBeforeTutorial;
                    if(!TutorialComplete && !overrideTutorial)
                    {
                        continue;
                    }

                    if (MessagePriorities[i].disabled)
                    {
                        continue;
                    }
                    // Types with no enabled screen entry for this space are skipped, leaving their
                    // queued messages for other spaces.
                    ScreenData myScreen = MessagePriorities[i].FindScreenData(lMessageSpace.SpaceName);

                    if (myScreen != null)
                    {
                        // Read queue of requests and check if there are any that are for this message priority type
                        for (int iQueue = 0; iQueue < _messageQueue.Count; iQueue++)
                        {
                            messageData = _messageQueue[iQueue];
                            if (messageData.messageTypeName == MessagePriorities[i].typeName)
                            {
                                // Caches the priority on the message, so the later show and
                                // delayed-show steps use this entry directly.
                                messageData.messagePriorityRef = MessagePriorities[i];
                                // Skip over messages that break the rule due to multiple messages of 
                                // the same display type in one place( possible for randomised levels )
                                if (lMessageSpace.MaxMessageCountReached() && !messageData.messagePriorityRef.ignoreMessageLimit)
                                {
                                    continue;
                                }
                                // Find out if this type of presentation is okay to display right now
                                if (ReadyToDisplayMessage(lMessageSpace, messageData, MessagePriorities[i], myScreen))
                                {
                                    IMessage message_interface = GetMessageInterface(myScreen.messagePanelName);
                                    if (message_interface != null)
                                    {
                                        // Record the panel we're trying to display
                                        messageData.messagePanelName = myScreen.messagePanelName;
                                        // Drag the panel out of the queue for showing now!
                                        _activeMessages.Add(messageData);
                                        // The method returns straight after this removal, so the
                                        // shifted queue index is never reused.
                                        _messageQueue.Remove(messageData);
                                        // Increment messages for this area
                                        if (!messageData.messagePriorityRef.ignoreMessageLimit)
                                        {
                                            // Only messages that respect the limit count towards
                                            // it. Example: with m_MaxMessagesPerSpace 2, a third
                                            // counted message in the same visit is skipped until
                                            // OnSpaceVisited resets the count.
                                            lMessageSpace.OnMessageShown();
                                        }
                                        // Tell interface to take it from here.
                                        message_interface.OnMessageManagerWillShow();
                                    }
                                    else
                                    {
                                        Debug.LogError("[MessageManager] Tried to show message panel: " +
                                                       myScreen.messagePanelName +
                                                       ". But no IMessage interface could be found");
                                        // Moves on to the next queued entry; this message was not
                                        // activated and stays queued.
                                        continue;
                                    }
                                    
                                    // Response to debug input. Don't force them to keep picking the debug message every time.
                                    if (debugPrioritisePanel == MessagePriorities[i].typeName)
                                    {
                                        debugPrioritisePanel = null;
                                    }
                                    return true;
                                }
                                else if (messageData.messagePriorityRef.removeIfNotReady)
                                {
                                    // A message removed here is not retried; it shows again only
                                    // after a new CreateMessage call for its type.
                                    _messageQueue.Remove(messageData);
                                    // Response to debug input. Don't force them to keep picking the debug message every time.
                                    if (debugPrioritisePanel == MessagePriorities[i].typeName)
                                    {
                                        debugPrioritisePanel = null;
                                    }
                                    // Steps back so the entry that slid into this slot is still
                                    // checked.
                                    iQueue--;
                                }
                            }
                        }
                    }
                }
            }
            messageData = null;
            return false;
        }

        /// <summary>
        /// Searches upward from the panel's parent, so a UIScreen on the panel itself is not found,
        /// while MessageData.GetUIScreen starts at the panel. Returns null for an unknown panel
        /// name.
        /// </summary>
        public UIScreen GetScreen(string panelName)
        {
            UIPanel panel = SingletonMonoBehaviour<UI>.Instance.GetPanel(panelName);
            if (panel == null)
            {
                return null;
            }

            return panel.transform.parent.GetComponentInParent<UIScreen>();
        }

        /// <summary>
        /// Runs after the showDelay wait. It shows the screen only if the top screen still accepts
        /// messages and the type has an enabled entry for that screen's space.
        /// </summary>
        public void DelayedShowPanelCallback(MessageData msg)
        {
            UIScreenBase topScreen = UIScreenBase.TopScreen;
            if(topScreen != null)
            {
                //Check we can still display in the top screen
                IMessageManagerSpace screen = topScreen as IMessageManagerSpace;
                if (screen != null && screen.AllowMessageManagerMessages &&
                    msg.messagePriorityRef.FindScreenData(screen.MessageManagerSpaceName) != null)
                {
                    msg.GetUIScreen().ShowMenu();
                    return;
                }
            }

            //Something has gone wrong, abort the message and put it back in the queue
            _activeMessages.Remove(msg);
            // Goes back through CreateMessage, so the type checks and MessageSetup run again, and
            // the request is dropped if the type was queued again in the meantime.
            CreateMessage(msg.messageTypeName, msg.messageData);
        }

        /// <summary>
        /// Per-type settings set in the inspector; TryUpdateServerOverrides can overwrite several
        /// of them.
        /// </summary>
        [Serializable]
        public class MessageTypeData
        {
            //Define messageType / debugMessages in the inspector
            public string typeName;
            public List<ScreenData> screenData = new List<ScreenData>();

            /// <summary>
            /// Hours that must pass after a message of this type was last closed before it may show
            /// again; compared against the "MM_" timestamp.
            /// </summary>
            public float displayBlackout;
            /// <summary>
            /// Checked only when ReadyToDisplayMessage says no, in which case the message is
            /// dropped from the queue.
            /// </summary>
            public bool removeIfNotReady; // Some messages could wait for certain conditions so let those biders be left in the queue.
            /// <summary>
            /// Lets the type show while TutorialComplete is still false.
            /// </summary>
            public bool allowBeforeTutorial;
            /// <summary>
            /// Hours after the FirstPlayedDate setting before the type can show.
            /// </summary>
            public float firstShownHours;
            /// <summary>
            /// Minimum value of the NumberOfRuns setting, which OnNewRunStarted increments.
            /// </summary>
            public float firstShownRuns;
            public bool ignoredInChinaBuilds;
            public bool disabled;
            /// <summary>
            /// Such messages pass even when the space's limit is reached, and they do not add to
            /// the space's count.
            /// </summary>
            public bool ignoreMessageLimit;

            public override string ToString()
            {
                return "{MessageTypeData:" + typeName + "}";
            }

            /// <summary>
            /// Returns the first entry for the space. Disabled entries count only when
            /// includeDisabled is true, which lets server overrides switch them back on.
            /// </summary>
            public ScreenData FindScreenData(string spaceName, bool includeDisabled = false)
            {
                for (int i = 0; i < screenData.Count; i++)
                {
                    if (screenData[i].enabled || includeDisabled)
                    {
                        if (screenData[i].presentationSpaceName == spaceName)
                        {
                            return screenData[i];
                        }
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// One queued or active request: the type name, an optional payload, and the panel chosen
        /// once it becomes active.
        /// </summary>
        public class MessageData
        {
            public string messageTypeName;
            private MessageTypeData _messagePriorityRef;
            public string messagePanelName;
            public object messageData;

            /// <summary>
            /// Resolved from the manager's list by exact name when not already set; null if no type
            /// of that name exists.
            /// </summary>
            public MessageTypeData messagePriorityRef
            {
                get
                {
                    if (_messagePriorityRef == null)
                    {
                        _messagePriorityRef = SingletonMonoBehaviour<MessageManager>.Instance.LookupMessagePriority(messageTypeName);
                    }
                    return _messagePriorityRef;
                }
                set { _messagePriorityRef = value; }
            }

            /// <summary>
            /// Searches from the panel upward, including the panel itself. Returns null with an
            /// error log when the panel is not found, for example before messagePanelName is set.
            /// </summary>
            public UIScreen GetUIScreen()
            {
                UIPanel panel = SingletonMonoBehaviour<UI>.Instance.GetPanel(messagePanelName);
                if (panel)
                {
                    return panel.GetComponentInParent<UIScreen>();
                }
                Debug.LogError("[MessageMgr] Expected to find UIScreen for message:" + messagePanelName);
                return null;
            }

            public override string ToString()
            {
                return "{MessageData:" + messageTypeName + "}";
            }
        }

        private class DebugWindow
        {
            public int id = 0;
            public Rect window;
            public bool show = false;
            public string selectedType = null;
        }

        /// <summary>
        /// Gates one candidate in one space. With a debug request pending, only the panel's own
        /// ReadyToDisplayMessage decides; otherwise the blackout, first-play hours, run count and
        /// first-visit rules must also pass. A panel without IMessage counts as ready.
        /// </summary>
        private bool ReadyToDisplayMessage(MessageSpaceModel pMsgSpace, MessageData pMsg,
            MessageTypeData pMsgType, ScreenData pScreenData)
        {
            if (!IsDebugMessagePending)
            {
                // Time restrictions
                long displayTime = 0;
                SingletonMonoBehaviour<User>.Instance.GetSetting("MM_" + pMsg.messageTypeName, out displayTime);
                long epochTicks = new DateTime(1970, 1, 1).Ticks;
                // Rebuilds the last close time from milliseconds. A stored 0 gives the epoch
                // itself, so any blackout has long passed.
                DateTime lastDisplay = new DateTime(displayTime*TimeSpan.TicksPerMillisecond + epochTicks,
                    DateTimeKind.Utc);
                // Example: with displayBlackout 24 and the last close 10 hours ago, 10 h <= 24 h,
                // so the message is not ready. With 0 hours it can return as soon as any time has
                // passed.
                if ((DateTime.UtcNow - lastDisplay) <= TimeSpan.FromHours(pMsgType.displayBlackout))
                {
                    // haven't satisfied hours blackout
                    return false;
                }

                // Check runs and hours played
                int numRuns = 0;
                SingletonMonoBehaviour<User>.Instance.GetSetting("NumberOfRuns", out numRuns);
                long firstPlayTicksSetting = 0;
                SingletonMonoBehaviour<User>.Instance.GetSetting("FirstPlayedDate", out firstPlayTicksSetting);
                // Hours become milliseconds, e.g. 2 h gives 7,200,000, added to the
                // FirstPlayedDate value and compared with the current local time from
                // DateTimeToEpoch.
                long firstPlayTicks = firstPlayTicksSetting + (long) (pMsgType.firstShownHours*1000*60*60);
                long localTime = FuzzNetClient.FuzzNetTime.DateTimeToEpoch(DateTime.Now, false);
                // Example: firstShownRuns 3 with 2 recorded runs fails this check.
                if (numRuns < pMsgType.firstShownRuns || localTime < firstPlayTicks)
                {
                    return false;
                }

                // VisitCount is raised by MarkSpaceAsVisited, so a value of 1 means the first
                // visit to this space is in progress.
                if (pMsgSpace.VisitCount <= 1 && !pScreenData.showOnFirstVisit)
                {
                    return false; // don't show if first visit override
                }
            }

            // The panel has the final say, even for debug requests.
            IMessage message_interface = GetMessageInterface(pScreenData.messagePanelName);
            if (message_interface != null)
            {
                return message_interface.ReadyToDisplayMessage();
            }

            return true;
        }

        /// <summary>
        /// This will find IMessage interface for the given panel name. It will check a variety of places on the UIScreen and the panel.
        /// </summary>
        /// <param name="messagePanelName"></param>
        /// <returns></returns>
        private IMessage GetMessageInterface(string messagePanelName)
        {
            // Lookup order: a UIScreen directly on the panel's parent first, then any component on
            // the panel itself. The first match wins; otherwise an error is logged and null
            // returned.
            UIPanel messageUIPanel = SingletonMonoBehaviour<UI>.Instance.GetPanel(messagePanelName);
            if (messageUIPanel != null)
            {
                if (messageUIPanel.transform.parent)
                {
                    UIScreen uiScreen = messageUIPanel.transform.parent.GetComponent<UIScreen>();
                    if (uiScreen && uiScreen is IMessage)
                    {
                        return (IMessage) uiScreen;
                    }
                }

                Component[] mbs = messageUIPanel.GetComponents<Component>();
                for (int iComp = 0; iComp < mbs.Length; iComp++)
                {
                    Component mb = mbs[iComp];
                    if (mb is IMessage)
                    {
                        return (IMessage) mb;
                    }
                }

                Debug.LogError("[MessageMgr] Expected to find IMessage interface implemented on UIScreen with panel: " +
                               messagePanelName);
            }
            else
            {
                Debug.LogError("Unable to locate panel of name: " + messagePanelName);
            }
            return null;
        }

        public void SetTutorialComplete(bool lComplete)
        {
            m_TutorialComplete = lComplete;
        }

        /// <summary>
        /// Exact, case-sensitive match, unlike _GetPriorityFromName.
        /// </summary>
        private MessageTypeData LookupMessagePriority(string messageTypeName)
        {
            for (int i = 0; i < MessagePriorities.Count; i++)
            {
                if (MessagePriorities[i].typeName == messageTypeName)
                {
                    return MessagePriorities[i];   
                }
            }
            return null;
        }

        /// <summary>
        /// Called when a space is entered: raises its visit count and restarts its per-visit
        /// message count, then applies pending server overrides. Unknown names are logged, and
        /// overrides still run.
        /// </summary>
        public void MarkSpaceAsVisited(string lMsgSpaceName)
        {
            MessageSpaceModel msgSpace = FindMsgSpace(lMsgSpaceName);
            if (msgSpace != null)
            {
                msgSpace.OnSpaceVisited();
            }
            else
            {
                Debug.LogError("[MessageMgr] ResetTriggerEvent Message space name is unknown:" + lMsgSpaceName);
            }
            TryUpdateServerOverrides();
        }

        /// <summary>
        /// Applies the config's message data in two optional parts: per-space message limits, then
        /// per-type settings together with a new priority order.
        /// </summary>
        private void TryUpdateServerOverrides()
        {
            if (!m_CheckedServerOverrides)
            {
                DebugLog("Updating Message Manager from server");
                Dictionary<string, object> overridesDict = HTR2GlobalConfig.Instance.MessageManagementData;
                if (overridesDict != null)
                {
                    // Set only once data exists, so a null dictionary leaves the flag false and
                    // the next visit tries again.
                    m_CheckedServerOverrides = true;
                    if (overridesDict.ContainsKey("MessageSpaceData"))
                    {
                        List<object> spaceDataList = overridesDict["MessageSpaceData"] as List<object>;
                        for (int iSpace = 0; iSpace < spaceDataList.Count; iSpace++)
                        {
                            Dictionary<string, object> spaceData = spaceDataList[iSpace] as Dictionary<string, object>;
                            string spaceName = spaceData["SpaceName"] as string;
                            MessageSpaceData localSpaceData = FindMsgSpaceData(spaceName);
                            if (localSpaceData != null)
                            {
                                // Only the limit is taken from each server space entry; unknown
                                // names are logged and skipped.
                                localSpaceData.m_MaxMessagesPerSpace = (int)GetAsFloat(spaceData["MaxMessagesPerSpace"], 0);
                            }
                            else
                            {
                                DebugLog("[MessageMgr] UpdateServerOverrides Unknown space name could be for different client version:" + spaceName);
                            }
                        }
                    }
                    if (overridesDict.ContainsKey("MessageData"))
                    {
                        List<object> messageDataList = overridesDict["MessageData"] as List<object>;
                        // Built in server order, which becomes the new priority order.
                        List<MessageTypeData> updatedPriorities = new List<MessageTypeData>();
                        for (int iMessage = 0; iMessage < messageDataList.Count; iMessage++)
                        {
                            Dictionary<string, object> messageData = messageDataList[iMessage] as Dictionary<string, object>;
                            string messageType = messageData["MessageType"] as string;
                            // Server type names are matched case-insensitively; entries naming
                            // unknown types are ignored.
                            MessageTypeData localMessagePriority = _GetPriorityFromName(messageType);
                            if (localMessagePriority != null)
                            {
                                // Server can control whether this message is to be used.
                                if (messageData.ContainsKey("Disabled"))
                                {
                                    localMessagePriority.disabled = bool.Parse(messageData["Disabled"].ToString());
                                }
                                else
                                {
                                    // A type listed without a Disabled key is enabled, even if it
                                    // was disabled locally.
                                    localMessagePriority.disabled = false;
                                }
                                // For the required keys a missing value is logged; in every case a
                                // missing key keeps the current value.
                                SafeDictionaryGet(messageData, "MinHours", ref localMessagePriority.firstShownHours, true);
                                SafeDictionaryGet(messageData, "MinRuns", ref localMessagePriority.firstShownRuns, true);
                                SafeDictionaryGet(messageData, "FrequencyHours", ref localMessagePriority.displayBlackout, true);
                                SafeDictionaryGet(messageData, "AllowBeforeTutorial", ref localMessagePriority.allowBeforeTutorial, false);
                                SafeDictionaryGet(messageData, "IgnoredInChinaBuilds", ref localMessagePriority.ignoredInChinaBuilds, false);
                                SafeDictionaryGet(messageData, "IgnoreMessageLimit", ref localMessagePriority.ignoreMessageLimit, false);
                                if (messageData.ContainsKey("ScreenData"))
                                {
                                    List<object> screenDataArray = messageData["ScreenData"] as List<object>;
                                    for (int iScreenData = 0; iScreenData < screenDataArray.Count; iScreenData++)
                                    {
                                        Dictionary<string, object> myScreenData =
                                            screenDataArray[iScreenData] as Dictionary<string, object>;
                                        string spaceName = myScreenData["SpaceName"] as string;
                                        // Includes disabled entries so the server can switch them
                                        // back on; unknown space names are ignored.
                                        ScreenData localScreenData = localMessagePriority.FindScreenData(spaceName, true);
                                        if (localScreenData != null)
                                        {
                                            SafeDictionaryGet(myScreenData, "Enabled", ref localScreenData.enabled, true);
                                            SafeDictionaryGet(myScreenData, "ShowOnFirstVisit", ref localScreenData.showOnFirstVisit, false);
                                            SafeDictionaryGet(myScreenData, "ShowDelay", ref localScreenData.showDelay, false);
                                        }
                                    }
                                }
                                updatedPriorities.Add(localMessagePriority);
                            }
                        }
                        // Local message types the server didn't mention are kept at the end, disabled.
                        for (int iPriority = 0; iPriority < MessagePriorities.Count; iPriority++)
                        {
                            if (!updatedPriorities.Contains(MessagePriorities[iPriority]))
                            {
                                MessagePriorities[iPriority].disabled = true;
                                updatedPriorities.Add(MessagePriorities[iPriority]);
                            }
                        }
                        
                        // Replacing the list changes the indices that TryPrepareNextMessage and
                        // the test window see from now on.
                        MessagePriorities = updatedPriorities;
                    }
                }
            }
        }

        /// <summary>
        /// Leaves lValue untouched when the key is missing and logs only if lRequired. A value that
        /// is present but not a string becomes null.
        /// </summary>
        private bool SafeDictionaryGet(Dictionary<string, object> lDictionary, string lKey, ref string lValue, bool lRequired)
        {
            object value;
            if (lDictionary.TryGetValue(lKey, out value))
            {
                lValue = value as string;
                return true;
            }
            else
            {
                if (lRequired)
                {
                    Debug.LogError("[MessageMgr] Expected dictionary to have key: " + lKey);
                }
                return false;
            }
        }

        /// <summary>
        /// Numbers go through GetAsFloat, with the same missing-key handling as the other
        /// overloads.
        /// </summary>
        private bool SafeDictionaryGet(Dictionary<string, object> lDictionary, string lKey, ref float lValue, bool lRequired)
        {
            object value;
            if (lDictionary.TryGetValue(lKey, out value))
            {
                lValue = GetAsFloat(value, 0);
                return true;
            }
            else
            {
                if (lRequired)
                {
                    Debug.LogError("[MessageMgr] Expected dictionary to have key: " + lKey);
                }
                return false;
            }
        }

        /// <summary>
        /// Fractions are truncated toward zero, e.g. 2.9 becomes 2.
        /// </summary>
        private bool SafeDictionaryGet(Dictionary<string, object> lDictionary, string lKey, ref int lValue, bool lRequired)
        {
            object value;
            if (lDictionary.TryGetValue(lKey, out value))
            {
                lValue = (int)GetAsFloat(value, 0);
                return true;
            }
            else
            {
                if (lRequired)
                {
                    Debug.LogError("[MessageMgr] Expected dictionary to have key: " + lKey);
                }
                return false;
            }
        }

        /// <summary>
        /// Parses the value's text, so "True" and "false" both work; other text makes bool.Parse
        /// throw FormatException.
        /// </summary>
        private bool SafeDictionaryGet(Dictionary<string, object> lDictionary, string lKey, ref bool lValue, bool lRequired)
        {
            object value;
            if (lDictionary.TryGetValue(lKey, out value))
            {
                lValue = bool.Parse(value.ToString());
                return true;
            }
            else
            {
                if (lRequired)
                {
                    Debug.LogError("[MessageMgr] Expected dictionary to have key: " + lKey);
                }
                return false;
            }
        }

        /// <summary>
        /// A boxed double is used as it is; any other non-null value is unboxed as long, so a boxed
        /// int or a string throws InvalidCastException. Null returns lDefault.
        /// </summary>
        public float GetAsFloat(object lObject, float lDefault = 0)
        {
            if (lObject != null)
            {
                // Cross platform
                double lValue = (lObject.GetType() == typeof (double))? (double)(lObject) : (long)lObject;
                return (float)lValue;
            }
            return lDefault;
        }

        /// <summary>
        /// Case-insensitive lookup used for names that come from server data.
        /// </summary>
        private MessageTypeData _GetPriorityFromName(string lMessageName)
        {
            for (int i = 0; i < MessagePriorities.Count; i++)
            {
                if (MessagePriorities[i].typeName.Equals(lMessageName, StringComparison.OrdinalIgnoreCase))
                {
                    return MessagePriorities[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Runs are counted only once the GameController reports the tutorial done; the count feeds
        /// the firstShownRuns check.
        /// </summary>
        public void OnNewRunStarted()
        {
            if (SingletonMonoBehaviour<GameController>.Instance.tutorialComplete)
            {
                int lRunCount = SingletonMonoBehaviour<User>.Instance.IncrementSetting("NumberOfRuns");
                DebugLog("NumberOfRuns incremented:" + lRunCount);
            }
            else
            {
                DebugLog("Not counting NumberOfRuns, tutorial not complete.");
            }
        }

        /// <summary>
        /// Per-space counters kept in memory only; the visit count and message count start at zero
        /// for each new model.
        /// </summary>
        public class MessageSpaceModel
        {
            private readonly MessageSpaceData m_Data;
            private int m_MessageCount;
            private int m_VisitCount;

            public MessageSpaceModel(MessageSpaceData lData)
            {
                m_Data = lData;
            }

            public string SpaceName
            {
                get { return m_Data.m_SpaceName; }
            }

            public int VisitCount
            {
                get { return m_VisitCount; }
            }

            /// <summary>
            /// Example: with a limit of 0 this is true from the start, so only ignoreMessageLimit
            /// types can show in that space.
            /// </summary>
            public bool MaxMessageCountReached()
            {
                return m_MessageCount >= m_Data.m_MaxMessagesPerSpace;
            }

            public void OnMessageShown()
            {
                m_MessageCount += 1;
            }

            public void OnSpaceVisited()
            {
                m_VisitCount += 1;
                ResetMessageCount(); // Best to do this for the variance game plays that trigger components like a message count.
            }

            public void ResetMessageCount()
            {
                m_MessageCount = 0;
            }
        }

        [Serializable]
        public class MessageSpaceData
        {
            [Tooltip(
                "This can be a UI Panel name which would be triggered automatically when that panel shows, or a space name that is manually requested by code")]
            public string m_SpaceName;

            [Tooltip(
                "How many times this can appear in the space before the space's max message counters are reset.")]
            public int m_MaxMessagesPerSpace;
        }

        /// <summary>
        /// Forces a type to the front for testing: marks it as the debug request, hides and clears
        /// active messages, asks the first panel with IMessage for sample data through
        /// OnTestMessage, resets that panel's space count, then queues the message.
        /// </summary>
        public void TestMessage(string messageType)
        {
            MessageTypeData messagePriority = LookupMessagePriority(messageType);
            if (IsDebugMessagePending)
            {
                Debug.LogWarning("[MessageManager] Overriding debug prioritisePanel from:" + debugPrioritisePanel + " to " + messageType);
            }
            debugPrioritisePanel = messageType;
            // Clearing the active list means Update is no longer blocked by a message that was on
            // screen.
            int k = _activeMessages.Count;
            while (--k >= 0)
            {
                _activeMessages[k].GetUIScreen().HideMenu();
            }
            _activeMessages.Clear();

            object messageData = null;
            for (int i = 0; i < messagePriority.screenData.Count; i++)
            {   

                IMessage message_interface = GetMessageInterface(messagePriority.screenData[i].messagePanelName);
                if (message_interface != null)
                {
                    MessageSpaceModel msSpace = FindMsgSpace(messagePriority.screenData[i].presentationSpaceName);
                    if (msSpace != null)
                    {
                        msSpace.ResetMessageCount();
                    }
                    message_interface.OnTestMessage(out messageData);
                    // Only the first panel that has an IMessage supplies the test data.
                    break;
                }
                else
                {
                    Debug.LogError("[MessageManager] Expected Message Panel:" +
                                   messagePriority.screenData[i].messagePanelName +
                                   " to implement IMessage interface for message type:" + messageType);
                }
            }
            // If this type is already queued, CreateMessage drops the new data and the queued
            // request is shown under the debug priority.
            CreateMessage(messageType, messageData);
        }

        public void ToggleDebugWindow()
        {
        }

        /// <summary>
        /// Test window body, redrawn on every GUI pass: a button list of type names and the current
        /// queue contents.
        /// </summary>
        private void DrawDebugWindow(int pWindowId)
        {
            if (debugWin.id == pWindowId)
            {
                GUILayout.BeginVertical("Box");

                GUILayout.BeginVertical("Box");
                GUILayout.Label("- Test Message Types -");
                GUILayout.Space(4);
                string[] messageTypes = MessagePriorities.Select(type => type.typeName).ToArray();
                // SelectionGrid is handed -1 on each pass, so it returns an index only in the pass
                // where a name is clicked.
                int selection = GUILayout.SelectionGrid(-1, messageTypes, 1);
                if (selection != -1)
                {
                    TestMessage(messageTypes[selection]);
                }
                GUILayout.EndVertical();

                GUILayout.Space(4);
                GUILayout.BeginVertical("Box");
                GUILayout.Label("- Queue: " + _messageQueue.Count.ToString() + "-");
                var queue = new StringBuilder();
                for (int i = 0; i < _messageQueue.Count; i++)
                {
                    queue.Append(_messageQueue[i].messageTypeName);
                    queue.Append(", ");
                }
                GUILayout.Label(queue.ToString());
                GUILayout.EndVertical();

                if (GUILayout.Button("Close"))
                {
                    ToggleDebugWindow();
                }
                GUILayout.EndVertical();

                // With no area given, the whole window can be dragged.
                GUI.DragWindow();
            }
        }

        /// <summary>
        /// Calls to these helpers are compiled only where MESSAGE_MGR_LOG is defined, which the
        /// define at the top of this file does for this file.
        /// </summary>
        [System.Diagnostics.Conditional("MESSAGE_MGR_LOG")]
        private static void DebugLog(string lLog)
        {
            Debug.Log(string.Format("[MessageManager]{0}", lLog));
        }

        [System.Diagnostics.Conditional("MESSAGE_MGR_LOG")]
        private static void DebugLogWarning(string lLog)
        {
            Debug.LogWarning(string.Format("[MessageManager]{0}", lLog));
        }

        [System.Diagnostics.Conditional("MESSAGE_MGR_LOG")]
        private static void DebugLogError(string lLog)
        {
            Debug.LogError(string.Format("[MessageManager]{0}", lLog));
        }
    }
}
