/*
 * Interstitial message that always uses the submenu advert sector. CreateMessage queues it through
 * the message manager under its message type name.
 */
using UnityEngine;

public class ReentryInterstitial : InterstitalMessage
{
    public const string MESSAGE_SPACE_NAME = "ScreenReentryInterstitial";

    const string MESSAGE_TYPE_NAME = "ReentryInterstitial";

    public static void CreateMessage()
    {
        MessageScreens.MessageManager.Instance.CreateMessage(MESSAGE_TYPE_NAME);
    }

    protected override MiderelAdverts.AdSector GetAdSector()
    {
        return MiderelAdverts.AdSector.SUBMENU_INTERSTITIAL;
    }
}
