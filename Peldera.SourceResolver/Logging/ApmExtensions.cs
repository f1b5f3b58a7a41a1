using System.Diagnostics;
using Peldera.Logging.Abstractions.Interfaces;

namespace Peldera.Logging.Apm.Extensions;

public static class ApmExtensions
{
    /// <summary>
    /// Runs the body as a timed span: the duration is logged on success and on failure, and any
    /// exception is rethrown unchanged.
    /// </summary>
    public static async Task<T> CaptureSpanAsync<T>(this IExtendedLogger logger, string spanName, Func<Task<T>> body, string spanType)
    {
        var stopwatch = Stopwatch.StartNew();
        try
        {
            var result = await body();
            logger.Debug($"Span '{spanType}' / '{spanName}' took {stopwatch.ElapsedMilliseconds} ms");
            return result;
        }
        catch (Exception e)
        {
            logger.Error($"Span '{spanType}' / '{spanName}' failed after {stopwatch.ElapsedMilliseconds} ms", e);
            throw;
        }
    }
}
