/*
 * Queues toast messages and shows them one at a time through the single Toaster on the UI's
 * ToastMessage panel. Update takes the oldest queued message only in the main menu, endless or
 * result state, after at least one second in that state and while not loading or paused. ShowToast
 * marks the manager busy and starts the Toaster. When the tween finishes while the Toaster is
 * leaving, ToastAnimFinished hides the panel, clears the busy state and runs the message's
 * onComplete.
 */
using UnityEngine;
using System.Collections.Generic;

public class ToastManager : SingletonMonoBehaviour<ToastManager>
{
    public enum eToastType
    {
        None = -1,
        Game,
        Frontend
    }

    [Header("~Setup~")]
    public GameObject m_gameToastPrefab;

    [Header("~Sound~")]
    public AudioClip m_toastIn;
    public AudioClip m_toastOut;
    
    [Header("~Internal~")]
    [SerializeField] private List<ToastMessageData> m_messageQueue;
    [SerializeField] private eToastType m_activeType;

    private ToastMessageData m_activeData;
    private System.Action m_activeCallback;

    [HideInInspector] public ToastInstance m_ToastInstance;

    public float m_visibleTime = 3f;



    public void Start()
    {
        UIPanel panel = UI.Instance.GetPanel("ToastMessage");
        m_ToastInstance = new ToastInstance(panel.gameObject, ToastAnimFinished);

        // Start replaces the queue with a new list, so messages queued before Start runs do not
        // survive.
        m_messageQueue = new List<ToastMessageData>();

        m_activeType = eToastType.None;
    }

    public void QueueToast(ToastMessageData pData)
    {
        m_messageQueue.Add(pData);
    }

    public void Update()
    {
        if (GameController.Instance.isLoading)
            return;

        if (PauseMenu.Instance != null && PauseMenu.Instance.IsActive())
        {
            return;
        }

        switch(GameController.Instance.state)
        {
            case GameController.State.MainMenu:
            case GameController.State.Endless:
            case GameController.State.Result:
                {
                    if(GameController.Instance.gameStateAge < 1)
                    {
                        //Only show a toast once the frontend screen has been settled for 1 second
                        return;
                    }
                }
                break;

            default:
                {
                    //Toast should only show in the frontend screen
                    return;
                }
        }

        // Only one toast shows at a time: m_activeType is None only when idle, and ShowToast
        // always sets Frontend.
        if (m_activeType != eToastType.None)
        {
            //already showing something
        }
        else if (m_messageQueue.Count > 0)
        {
            ToastMessageData data = m_messageQueue[0];
            // Removing index 0 keeps the queue first in, first out.
            m_messageQueue.RemoveAt(0);

            ShowToast(data);
        }
    }

    //===============================
    private void ShowToast(ToastMessageData data)
    {
        eToastType type = eToastType.Frontend;
        ToastInstance t = m_ToastInstance;

        t.m_Toast.Set(data);

        this.m_activeCallback = data.onComplete;
        this.m_activeType = type;
        this.m_activeData = data;


        t.m_Toast.Show();

        t.m_Tween.PlayForward();
        t.m_Tween.ResetToBeginning();
        t.m_Root.SetActive(true);
    }

    private ToastInstance GetActiveToast()
    {
        return m_ToastInstance;
    }

    private void ToastAnimFinished()
    {
        // The tween also finishes after playing in, but the Toaster is still In then, so that
        // finish is ignored; only the finish after leaving closes the toast.
        if (!GetActiveToast().m_Toast.isAnimatingOut())
            return;

        ToastInstance t = GetActiveToast();
        t.m_Root.SetActive(false);

        m_activeType = eToastType.None;

        if (m_activeCallback != null)
        {
            // The busy state is cleared before onComplete runs, so onComplete may queue another
            // toast, which shows on a later Update.
            m_activeCallback();
        }
        m_activeCallback = null;
        m_activeData = null;
    }

    public void ClearAllToasts()
    {
        // Only pending messages are removed; a toast already showing runs to its end and still
        // calls its onComplete.
        if (m_messageQueue != null)
        {
            m_messageQueue.Clear();
        }
    }

    public class ToastInstance
    {
        public GameObject m_Root;
        public Toaster m_Toast;
        public UITweener m_Tween;

        private EventDelegate.Callback m_FinishedCallback;

        public ToastInstance(GameObject pRoot, EventDelegate.Callback pFinishedCallback)
        {
            m_Root = pRoot;
            // Takes the first Toaster under the root, counting inactive ones, then hides the root
            // until a toast is shown.
            m_Toast = pRoot.GetComponentsInChildren<Toaster>(true)[0];
            pRoot.SetActive(false);

            UITweener[] tweens = m_Toast.transform.GetChild(0).GetComponents<UITweener>();
            // The finish handler goes on the first UITweener of the Toaster's first child; this
            // tween's finishes drive the manager's close step.
            m_Tween = tweens[0];
            m_Tween.AddOnFinished(OnFinished);

            m_FinishedCallback = pFinishedCallback;
        }

        private void OnFinished()
        {
            // Textures are unloaded on every finish, including the one after playing in, before
            // the manager is told.
            m_Toast.UnloadTextures();
            m_FinishedCallback();
        }
    }
}
