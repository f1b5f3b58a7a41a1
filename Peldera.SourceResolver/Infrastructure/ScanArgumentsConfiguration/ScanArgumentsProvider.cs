namespace Peldera.SourceResolver.Infrastructure.ScanArgumentsConfiguration;

/// <summary>
/// Hands out the arguments the host gave for this scan.
/// </summary>
public sealed class ScanArgumentsProvider : IScanArgumentsProvider
{
    private readonly IScanArguments _scanArguments;

    public ScanArgumentsProvider(IScanArguments scanArguments)
    {
        _scanArguments = scanArguments;
    }

    public IScanArguments GetScanArguments() => _scanArguments;
}
