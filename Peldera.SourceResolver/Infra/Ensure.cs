/*
 * Argument guards throwing ArgumentException. One rejects null, empty or whitespace strings and
 * names the parameter. The other throws the given message when its condition is false.
 */
namespace Peldera.Infra;

/// <summary>
/// Argument guards; each failed check throws an ArgumentException.
/// </summary>
public static class Ensure
{
    public static void NotNullOrWhitespace(string paramName, string value)
    {
        if (string.IsNullOrWhiteSpace(value))
        {
            throw new ArgumentException($"{paramName} must not be null, empty or whitespace", paramName);
        }
    }

    public static void That(string message, bool condition)
    {
        if (!condition)
        {
            throw new ArgumentException(message);
        }
    }
}
