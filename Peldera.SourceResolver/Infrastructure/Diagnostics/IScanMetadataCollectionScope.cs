/*
 * A disposable scan scope that opens nested, named child scopes.
 */
namespace Peldera.SourceResolver.Infrastructure.Diagnostics;

public interface IScanMetadataCollectionScope : IDisposable
{
    IScanMetadataCollectionScope StartNewScope(string name);
}
