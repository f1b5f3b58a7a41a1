/*
 * Fully qualifies System.OperatingSystem, since this namespace shadows that name.
 */
namespace Peldera.SourceResolver.Infrastructure.OperatingSystem;

public sealed class OperatingSystemProvider : IOperatingSystemProvider
{
    public bool IsWindows() => System.OperatingSystem.IsWindows();
}
