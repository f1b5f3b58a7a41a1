/*
 * Finds a configuration file in a base directory and returns null when it is absent.
 */
namespace Peldera.SourceResolver.PackageManagersDomain.Services;

public interface IConfigurationFileProvider
{
    string? GetConfigurationFilePath(string baseDirectory, string fileName);
}
