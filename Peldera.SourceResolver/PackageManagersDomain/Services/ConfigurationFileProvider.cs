using Peldera.SourceResolver.Infrastructure.FileSystem;

namespace Peldera.SourceResolver.PackageManagersDomain.Services;

/// <summary>
/// Finds a package manager's configuration file (such as .npmrc) in the scanned base directory.
/// </summary>
public sealed class ConfigurationFileProvider : IConfigurationFileProvider
{
    private readonly IFileSystem _fileSystem;

    public ConfigurationFileProvider(IFileSystem fileSystem)
    {
        _fileSystem = fileSystem;
    }

    /// <summary>
    /// The full path of the file, or null when the base directory has none.
    /// </summary>
    public string? GetConfigurationFilePath(string baseDirectory, string fileName)
    {
        var path = Path.GetFullPath(Path.Combine(baseDirectory, fileName));
        return _fileSystem.FileExists(path) ? path : null;
    }
}
