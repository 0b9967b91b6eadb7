// Stand-in for the MD5Core helper (a pure C# MD5): the hash is handed on to
// System.Security.Cryptography.MD5.
using System.Security.Cryptography;
using System.Text;

public static class MD5Core
{
    /// <summary>
    /// The 16-byte MD5 of the string's bytes in the given encoding.
    /// </summary>
    public static byte[] GetHash(string input, Encoding encoding)
    {
        return MD5.HashData(encoding.GetBytes(input));
    }
}
