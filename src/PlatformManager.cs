/*
 * Chooses the platform bridge from Application.platform once, when the class is first used.
 * Unlisted platforms get DefaultPlatformBridge. The public setter lets code replace the bridge
 * later.
 */
using UnityEngine;

public static class PlatformManager
{
    static PlatformManager()
    {
        switch (Application.platform)
        {
            case RuntimePlatform.WP8Player:
                Current = new WP8PlatformBridge();
                break;
            case RuntimePlatform.Android:
                Current = new AndroidPlatformBridge();
                break;
            case RuntimePlatform.IPhonePlayer:
                Current = new iOSPlatformBridge();
                break;
            default:
                Current = new DefaultPlatformBridge();
                break;
        }
    }

    public static PlatformBridgeBase Current { get; set; }
}
