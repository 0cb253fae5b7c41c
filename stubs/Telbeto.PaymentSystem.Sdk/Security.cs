/*
 * Stand-in for the maker's utility library, which no registry serves: HMAC hashing and base64.
 */
using System.Text;

namespace Telbeto.Utility.Security;

/// <summary>
/// Keyed hashes of text.
/// </summary>
public static class Hash
{
    /// <summary>
    /// HMAC-SHA512 of the UTF-8 bytes of <paramref name="text"/> under <paramref name="key"/>.
    /// </summary>
    public static byte[] HMACSHA512(string text, string? key) =>
        System.Security.Cryptography.HMACSHA512.HashData(
            Encoding.UTF8.GetBytes(key ?? string.Empty), Encoding.UTF8.GetBytes(text));
}

/// <summary>
/// Extensions on byte arrays.
/// </summary>
public static class ByteArrayExtensions
{
    /// <summary>
    /// The bytes as base64 text.
    /// </summary>
    public static string ToBase64(this byte[] bytes) => Convert.ToBase64String(bytes);
}
