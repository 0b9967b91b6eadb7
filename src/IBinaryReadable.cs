/// <summary>
/// A type that reads itself from a SimpleBinaryReader.
/// </summary>
public interface IBinaryReadable
{
    void OnBinaryReading(SimpleBinaryReader reader);
}
