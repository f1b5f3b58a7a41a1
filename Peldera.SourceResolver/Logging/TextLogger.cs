/*
 * Implements IExtendedLogger as plain text lines. Every level method funnels into Write, which
 * filters by enum order and serializes output.
 */
using Peldera.Logging.Abstractions;
using Peldera.Logging.Abstractions.Interfaces;

namespace Peldera.Logging;

/// <summary>
/// Writes one levelled line per message to a text writer (standard error by default), skipping
/// levels below the minimum.
/// </summary>
public sealed class TextLogger : IExtendedLogger
{
    private readonly TextWriter _writer;
    private readonly LogLevel _minimumLevel;

    public TextLogger(LogLevel minimumLevel = LogLevel.Info, TextWriter? writer = null)
    {
        _minimumLevel = minimumLevel;
        _writer = writer ?? Console.Error;
    }

    public void Debug(string message) => Write(LogLevel.Debug, message);

    public void Info(string message) => Write(LogLevel.Info, message);

    public void Warning(string message) => Write(LogLevel.Warning, message);

    public void Error(string message) => Write(LogLevel.Error, message);

    /// <summary>
    /// Writes only the exception's type name and message, not its stack trace or inner exceptions.
    /// </summary>
    public void Error(string message, Exception exception) => Write(LogLevel.Error, $"{message} {exception.GetType().Name}: {exception.Message}");

    private void Write(LogLevel level, string message)
    {
        // Compares by LogLevel declaration order; with the Info default, Debug messages are
        // dropped and the rest written.
        if (level < _minimumLevel)
        {
            return;
        }

        // Locks on the writer so lines from concurrent callers do not interleave.
        lock (_writer)
        {
            // Uses local time, giving lines such as "14:03:07.215 [WARNING] message".
            _writer.WriteLine($"{DateTime.Now:HH:mm:ss.fff} [{level.ToString().ToUpperInvariant()}] {message}");
        }
    }
}
