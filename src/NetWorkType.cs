/// <summary>
/// The network kinds that the platform bridges report; the default bridge reports 10, WiFi.
/// </summary>
public static class NetWorkType
{
    public const int None = 0;
    public const int _2G = 2;
    public const int _3G = 3;
    public const int _4G = 4;
    public const int Cellular = 5;
    public const int WiFi = 10;
}
