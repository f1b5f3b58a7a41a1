/*
 * Passes each IFileSystem call straight to System.IO.File with its default encoding. Writes
 * replace any existing file. ReadAllLinesAsync awaits the array only to return it as a sequence.
 */
namespace Peldera.SourceResolver.Infrastructure.FileSystem;

public sealed class FileSystem : IFileSystem
{
    public bool FileExists(string path) => File.Exists(path);

    public Task<string> ReadFileAsync(string path) => File.ReadAllTextAsync(path);

    public Task WriteFileAsync(string path, string content) => File.WriteAllTextAsync(path, content);

    public async Task<IEnumerable<string>> ReadAllLinesAsync(string path) => await File.ReadAllLinesAsync(path);

    public Task WriteLinesAsync(string path, IEnumerable<string> lines) => File.WriteAllLinesAsync(path, lines);
}
