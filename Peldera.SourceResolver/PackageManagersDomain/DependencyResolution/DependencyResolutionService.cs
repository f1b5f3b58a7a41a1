/*
 * Accumulates one manifest's packages and parent–child links, then turns them into a
 * DependencyResolutionResult. Callers reset and then set the file, module type, status, message
 * and partial flag. They add packages through AddDependency and link the instances it returns,
 * then finish with either the tree or the flat ending. Ending does not clear the fields, so each
 * new manifest needs a reset first.
 */
using Peldera.SourceResolver.PackageManagersDomain.Models;
using Peldera.SourceResolver.PackageManagersDomain.Models.DependenciesScan;
using Peldera.SourceResolver.PackageManagersDomain.NewTreeBuilder;

namespace Peldera.SourceResolver.PackageManagersDomain.DependencyResolution;

public sealed class DependencyResolutionService : IDependencyResolutionService
{
    /// <summary>
    /// Keyed by name and version, so a package reached along several paths is stored once.
    /// </summary>
    private readonly Dictionary<(string Name, string Version), ResolvedDependencyV2> _dependencies = new();
    /// <summary>
    /// A set of id pairs, so adding the same link twice has no effect.
    /// </summary>
    private readonly HashSet<(Guid Parent, Guid Child)> _links = new();
    private string _packageManagerFile;
    private ResolvingModuleType _resolvingModuleType;
    private DependencyResolverStatus _status;
    private string _message;
    private bool _isPartialResult;

    public void ResetDependencyResolution()
    {
        _dependencies.Clear();
        _links.Clear();
        _packageManagerFile = null;
        _resolvingModuleType = default;
        _status = DependencyResolverStatus.InProgress;
        _message = null;
        _isPartialResult = false;
    }

    public void SetPackageManagerFile(string packageManagerFile) => _packageManagerFile = packageManagerFile;

    public void SetResolvingModuleType(ResolvingModuleType resolvingModuleType) => _resolvingModuleType = resolvingModuleType;

    public void SetDependencyResolverStatus(DependencyResolverStatus status) => _status = status;

    public void SetMessage(string message) => _message = message;

    public void SetIsPartialResult(bool isPartialResult) => _isPartialResult = isPartialResult;

    /// <summary>
    /// The first package with a given name and version becomes the kept instance and is returned as
    /// is.
    /// </summary>
    public ResolvedDependencyV2 AddDependency(ResolvedDependencyV2 dependency)
    {
        if (!_dependencies.TryGetValue((dependency.Name, dependency.Version), out var kept))
        {
            _dependencies.Add((dependency.Name, dependency.Version), dependency);
            return dependency;
        }

        // A merged package is direct if any occurrence was direct, and development only if every
        // occurrence was. For example, a dev-only copy merged with a non-dev one ends non-dev.
        kept.IsDirect |= dependency.IsDirect;
        kept.IsDevelopment &= dependency.IsDevelopment;
        return kept;
    }

    public void AddLink(ResolvedDependencyV2 parent, ResolvedDependencyV2 child) => _links.Add((parent.Id, child.Id));

    public DependencyResolutionResult EndDependencyResolution()
    {
        // Ids of kept packages must be distinct, since ToDictionary throws on duplicates.
        var byId = _dependencies.Values.ToDictionary(d => d.Id);
        // Resolving a child through byId throws if its id is not a kept package, so links must use
        // instances that AddDependency returned.
        var childrenById = _links.ToLookup(l => l.Parent, l => byId[l.Child]);
        return CreateResult(DependencyTreeBuilder.Build(_dependencies.Values, childrenById));
    }

    public DependencyResolutionResult EndDependencyResolutionOldTree()
    {
        // Flat ending: every kept package becomes a childless node and all links are ignored.
        return CreateResult(_dependencies.Values.Select(d => new DependencyNode(d, Array.Empty<DependencyNode>())).ToList());
    }

    private DependencyResolutionResult CreateResult(IReadOnlyList<DependencyNode> dependencies)
    {
        return new DependencyResolutionResult
        {
            PackageManagerFile = _packageManagerFile,
            ResolvingModuleType = _resolvingModuleType,
            DependencyResolverStatus = _status,
            Message = _message,
            IsPartialResult = _isPartialResult,
            Dependencies = dependencies
        };
    }
}
