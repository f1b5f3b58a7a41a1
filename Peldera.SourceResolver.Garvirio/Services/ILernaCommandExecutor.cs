/*
 * Declares the Lerna presence check and its bootstrap, optionally hoisted.
 */
namespace Peldera.SourceResolver.Garvirio.Services;

public interface ILernaCommandExecutor
{
    Task<bool> IsInstalled();
    Task RunBootstrapCommand(string workingDirectory, bool useHoistFlag);
}
