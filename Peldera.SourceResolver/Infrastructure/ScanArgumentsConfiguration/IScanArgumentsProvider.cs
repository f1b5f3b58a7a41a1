/*
 * Supplies the scan's arguments; ScanArgumentsProvider returns the same constructor-given instance
 * on every call.
 */
namespace Peldera.SourceResolver.Infrastructure.ScanArgumentsConfiguration;

public interface IScanArgumentsProvider
{
    IScanArguments GetScanArguments();
}
