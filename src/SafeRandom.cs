/// <summary>
/// A Random that may be shared between threads.
/// </summary>
public class SafeRandom
{
    readonly System.Random _random = new System.Random();

    /// <summary>
    /// maxValue is exclusive.
    /// </summary>
    public int Next(int minValue, int maxValue)
    {
        lock (_random)
        {
            return _random.Next(minValue, maxValue);
        }
    }
}
