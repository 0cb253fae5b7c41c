/*
 * Stand-in for the maker's utility library, which no registry serves: random strings.
 */
using System.Security.Cryptography;

namespace Telbeto.Utility.Misc;

/// <summary>
/// Random strings from a cryptographic generator.
/// </summary>
public static class RandomString
{
    /// <summary>
    /// Returns <paramref name="length"/> random base64 characters.
    /// </summary>
    public static string Create(int length) =>
        Convert.ToBase64String(RandomNumberGenerator.GetBytes(length))[..length];

    /// <summary>
    /// Replaces the base64 characters that are unsafe in a URL.
    /// </summary>
    public static string MakeUrlFriendly(string text) =>
        text.Replace('+', '-').Replace('/', '_').Replace("=", string.Empty);
}
