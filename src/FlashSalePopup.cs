/*
 * Runs a timed sale popup that, while active, rewrites its countdown label every frame after the
 * base sale update.
 */
using FyberPlugin;

using Facebook.Unity;

using UnityEngine;

using com.ootii.Messages;

public class FlashSalePopup : SalePopupBase<FlashSalePopup> {

    [Header("Flash Sale Variables")]
    public UILabel TimeLeft;

    protected override string m_ScreenName
    {
        get { return "FlashSale"; }
    }

    public override void Update()
    {
        if (!IsScreenActive)
        {
            return;
        }

        base.Update();

        TimeLeft.text = GetTimeRemainString();
    }

    public string GetTimeRemainString()
    {
        // _targetTime comes from the base class. It is compared with FuzzNet server time in UTC,
        // not the device clock.
        var isoTimeLeft = _targetTime - FuzzNetClient.FuzzNetTime.UtcNow;
        return isoTimeLeft.ToReadableString();
    }
}
