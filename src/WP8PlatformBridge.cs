/// <summary>
/// Windows Phone 8 bridge. It overrides nothing, so every call keeps the PlatformBridgeBase
/// default.
/// </summary>
public class WP8PlatformBridge : PlatformBridgeBase
{
    public WP8PlatformBridge()
    {

    }

}
