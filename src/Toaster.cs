/*
 * Renders one toast and times how long it stays. Set fills one of three layouts: daily word,
 * progress bar or plain message. Show plays the in-sound and starts a two-second countdown, after
 * which Update reverses the position tween and plays the out-sound. isAnimatingOut lets
 * ToastManager tell the finish of leaving apart from the finish of arriving.
 */
using UnityEngine;

public class Toaster : MonoBehaviour
{
    [Header("General")]
    [SerializeField] private TweenPosition p_toastTweenPosition;

    [Header("Message Mode")]
    [SerializeField] private GameObject p_messageObject;
    [SerializeField] private UILabel p_messageMessage;
    [SerializeField] private UILabel p_messageCenter;
    [SerializeField] private UISprite p_messageIcon;
    [SerializeField] private UITexture p_messageTexture;

    [Header("Progress Mode")]
    [SerializeField] private GameObject p_progressObject;
    [SerializeField] private UILabel p_progressMessage;
    [SerializeField] private UISprite p_progressIcon;
    [SerializeField] private UITexture p_progressTexture;
    [SerializeField] private UIProgressBar p_progressBar;
    [SerializeField] private UILabel p_progressText;

    [Header("Daily Mode")]
    [SerializeField] private GameObject p_dailyObject;
    [SerializeField] private UILabel p_dailyFore;
    [SerializeField] private UILabel p_dailyBack;

    enum ToastState
    {
        Inactive,
        In,
        Out,
    }

    private ToastState _state;
    private float _timeRemain;
    private ToastMessageData _activeData;

    public void Set(ToastMessageData pData)
    {
        // The Daily layout puts the code word in p_dailyFore and the raw word in p_dailyBack,
        // ignoring icons and counts.
        if (pData.layout == ToastMessageData.LayoutType.Daily)
        {
            p_messageObject.SetActive(false);
            p_progressObject.SetActive(false);
            p_dailyObject.SetActive(true);
            p_dailyFore.text = pData.message;
            p_dailyBack.text = pData.rewardDesc;
        }
        else
        {
            p_dailyObject.SetActive(false);


            // For example, amount 3 and total 10 shows "3/10" with the bar at 0.3; a total of 0 or
            // less uses the message layout, so the division below never gets a zero total.
            bool tIsProgress = pData.total > 0;

            p_messageObject.SetActive(!tIsProgress);
            p_progressObject.SetActive(tIsProgress);

            if (tIsProgress)
            {
                p_progressMessage.text = pData.message;
                UI.Instance.SetSprite(p_progressIcon, pData.rewardSprite);
                p_progressTexture.mainTexture = Resources.Load<Texture2D>(pData.rewardTexturePath);
                p_progressText.text = pData.amount + "/" + pData.total;
                p_progressBar.value = (float)pData.amount / pData.total;
            }
            else
            {
                p_messageMessage.text = pData.message;
                p_messageCenter.text = pData.message;

                // A sprite that cannot be set clears rewardSprite on the caller's data object, so
                // the icon check below ignores it.
                if (!UI.Instance.SetSprite(p_messageIcon, pData.rewardSprite))
                {
                    pData.rewardSprite = null;
                }

                p_messageTexture.mainTexture = Resources.Load<Texture2D>(pData.rewardTexturePath);

                // True only when a sprite was set or a texture was loaded.
                bool hasIcon = (pData.rewardSprite != null) || (p_messageTexture.mainTexture != null);

                // Both labels hold the same text, so only visibility changes: p_messageMessage
                // shows with an icon, p_messageCenter without.
                p_messageMessage.gameObject.SetActive(hasIcon);
                p_messageCenter.gameObject.SetActive(!hasIcon);
            }
        }

        // Show and Update read the sounds from this stored data, so Set must run before Show.
        _activeData = pData;
    }
    public void UnloadTextures()
    {
    }

    internal void Show()
    {
        if (_activeData.rewardSoundIn != null)
        {
            AudioPoolManager.Instance.PlayClip(_activeData.rewardSoundIn, 1f, 1f, false, (AudioSource)null);
        }
        _state = ToastState.In;
        _timeRemain = 2f;
    }

    public void Update()
    {
        if (_state == ToastState.In)
        {
            // Unscaled time keeps the countdown running when the time scale is zero.
            _timeRemain -= Time.unscaledDeltaTime;
            if (_timeRemain <= 0f)
            {
                _state = ToastState.Out;
                // Playing the position tween in reverse moves the toast back out.
                p_toastTweenPosition.PlayReverse();
                if(_activeData.rewardSoundOut != null)
                {
                    AudioPoolManager.Instance.PlayClip(_activeData.rewardSoundOut, 1f, 1f, false, (AudioSource)null);
                }
            }
        }
    }

    public void ToastAnimComplete()
    {
        // Only a leaving toast becomes inactive; a call while In is ignored.
        if(_state == ToastState.Out)
        {
            _state = ToastState.Inactive;
        }
    }

    internal bool isAnimatingOut()
    {
        // Inactive also counts, so a finish reported after ToastAnimComplete still closes the
        // toast.
        return _state == ToastState.Out || _state == ToastState.Inactive;
    }
}
