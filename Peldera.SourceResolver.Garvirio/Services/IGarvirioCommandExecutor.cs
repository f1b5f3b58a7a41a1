/*
 * Declares the Node and Garvirio steps a resolver runs in a project directory. Presence checks
 * answer true or false. Lock-file generation and install each come as a pair, with and without the
 * registry, and take an optional config file. The tree listing can return null.
 */
using Peldera.SourceResolver.Garvirio.Models;

namespace Peldera.SourceResolver.Garvirio.Services;

public interface IGarvirioCommandExecutor
{
    Task<bool> IsNodeInstalled();
    Task<bool> IsGarvirioInstalled(string garvirioPath);
    Task<bool> IsGarvirio6Installed();
    Task<bool> GetPackageLockConfigValue(string garvirioPath, string dirPath);
    Task GeneratePackageLockFile(string garvirioPath, string dirPath, string? configFilePath = null);
    Task GeneratePackageLockFileWithoutRegistry(string garvirioPath, string dirPath, string? configFilePath = null);
    Task RunInstallCommand(string garvirioPath, string dirPath, string? configFilePath = null);
    Task RunInstallCommandWithoutRegistry(string garvirioPath, string dirPath, string? configFilePath = null);
    Task<GarvirioListResult?> GenerateDependencyTree(string garvirioPath, string dirPath);
    Task<bool> IsRegistryUnreachable(string dirPath);
}
