/*
 * Declaration order matters: TextLogger drops levels declared before its minimum.
 */
namespace Peldera.Logging.Abstractions;

public enum LogLevel
{
    Debug,
    Info,
    Warning,
    Error
}
