using System.Text;

public static class SimpleSerializerUtility
{
    /// <summary>
    /// The text encoding of SimpleBinaryReader and SimpleBinaryWriter.
    /// </summary>
    public static Encoding UTF8
    {
        get { return Encoding.UTF8; }
    }
}
