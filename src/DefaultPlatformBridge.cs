/// <summary>
/// Used where no native bridge exists. It overrides nothing, so every call keeps the
/// PlatformBridgeBase default.
/// </summary>
class DefaultPlatformBridge : PlatformBridgeBase
{
    public DefaultPlatformBridge()
    {

    }
}
