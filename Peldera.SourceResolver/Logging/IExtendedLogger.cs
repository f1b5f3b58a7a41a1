/*
 * Levelled logging for the resolver; errors may also carry an exception.
 */
namespace Peldera.Logging.Abstractions.Interfaces;

public interface IExtendedLogger
{
    void Debug(string message);
    void Info(string message);
    void Warning(string message);
    void Error(string message);
    void Error(string message, Exception exception);
}
