/*
 * Asynchronous file access used by the resolver: an existence check, whole-text reads and writes,
 * and line-based reads and writes.
 */
namespace Peldera.SourceResolver.Infrastructure.FileSystem;

public interface IFileSystem
{
    bool FileExists(string path);
    Task<string> ReadFileAsync(string path);
    Task WriteFileAsync(string path, string content);
    Task<IEnumerable<string>> ReadAllLinesAsync(string path);
    Task WriteLinesAsync(string path, IEnumerable<string> lines);
}
