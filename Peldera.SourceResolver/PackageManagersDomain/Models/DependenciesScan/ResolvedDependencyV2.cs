namespace Peldera.SourceResolver.PackageManagersDomain.Models.DependenciesScan;

/// <summary>
/// One resolved package. IsDirect and IsDevelopment are merged when the same package is met again
/// (direct if direct anywhere, development only if development everywhere).
/// </summary>
public sealed class ResolvedDependencyV2
{
    public Guid Id { get; }
    public string Name { get; }
    public string Version { get; }
    public bool IsDirect { get; internal set; }
    public bool IsDevelopment { get; internal set; }
    public ResolvingModuleType ResolvingModuleType { get; }
    public bool IsPlugin { get; }
    public bool IsLocal { get; }
    public ResolvedDependencyAdditionalData AdditionalData { get; }

    public ResolvedDependencyV2(Guid id, string name, string version, bool isDirect, bool isDevelopment,
        ResolvingModuleType resolvingModuleType, bool isPlugin, bool isLocal, ResolvedDependencyAdditionalData additionalData)
    {
        Id = id;
        Name = name;
        Version = version;
        IsDirect = isDirect;
        IsDevelopment = isDevelopment;
        ResolvingModuleType = resolvingModuleType;
        IsPlugin = isPlugin;
        IsLocal = isLocal;
        AdditionalData = additionalData;
    }

    public override string ToString() => $"{Name}:{Version}";
}
