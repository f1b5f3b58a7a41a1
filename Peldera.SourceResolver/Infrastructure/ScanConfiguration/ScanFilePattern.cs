namespace Peldera.SourceResolver.Infrastructure.ScanConfiguration;

/// <summary>
/// Manifest file names given as one comma-separated string, e.g. "build.gradle,build.gradle.kts";
/// spaces around the names are trimmed.
/// </summary>
public sealed class ScanFilePattern
{
    public IReadOnlyList<string> FileNames { get; }

    public ScanFilePattern(string commaSeparatedFileNames)
    {
        FileNames = commaSeparatedFileNames
            .Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
    }

    /// <summary>
    /// True when the file name of the path equals one of the names, ignoring case.
    /// </summary>
    public bool IsMatch(string path)
    {
        var fileName = Path.GetFileName(path);
        return FileNames.Any(name => string.Equals(name, fileName, StringComparison.OrdinalIgnoreCase));
    }
}
