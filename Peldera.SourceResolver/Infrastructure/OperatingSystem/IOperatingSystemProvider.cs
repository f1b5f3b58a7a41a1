/*
 * Reports whether the resolver runs on Windows, behind an interface.
 */
namespace Peldera.SourceResolver.Infrastructure.OperatingSystem;

public interface IOperatingSystemProvider
{
    bool IsWindows();
}
