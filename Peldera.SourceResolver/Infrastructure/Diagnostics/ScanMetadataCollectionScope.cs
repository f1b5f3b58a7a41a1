using System.Diagnostics;
using Peldera.Logging.Abstractions.Interfaces;

namespace Peldera.SourceResolver.Infrastructure.Diagnostics;

/// <summary>
/// A named, timed scope of a scan. Nested scopes carry the path of their parents; the duration is
/// logged when the scope is disposed.
/// </summary>
public sealed class ScanMetadataCollectionScope : IScanMetadataCollectionScope
{
    private readonly IExtendedLogger _logger;
    private readonly Stopwatch _stopwatch = Stopwatch.StartNew();

    public string Name { get; }

    public ScanMetadataCollectionScope(string name, IExtendedLogger logger)
    {
        Name = name;
        _logger = logger;
    }

    public IScanMetadataCollectionScope StartNewScope(string name)
    {
        return new ScanMetadataCollectionScope($"{Name}/{name}", _logger);
    }

    public void Dispose()
    {
        if (_stopwatch.IsRunning)
        {
            _stopwatch.Stop();
            _logger.Debug($"Scope {Name} took {_stopwatch.ElapsedMilliseconds} ms");
        }
    }
}
