using System.Reflection;

namespace Peldera.SourceResolver.Infrastructure.EmbeddedResources;

/// <summary>
/// Names a resource embedded in an assembly.
/// </summary>
public class EmbeddedResourceKey
{
    public Assembly Assembly { get; }
    public string ResourceName { get; }

    public EmbeddedResourceKey(Assembly assembly, string resourceName)
    {
        Assembly = assembly;
        ResourceName = resourceName;
    }

    public Stream OpenResourceStream()
    {
        return Assembly.GetManifestResourceStream(ResourceName)
               ?? throw new FileNotFoundException($"Embedded resource {ResourceName} not found in {Assembly.GetName().Name}");
    }
}

/// <summary>
/// A resource named relative to the namespace of T, in T's assembly.
/// </summary>
public class EmbeddedResourceKey<T> : EmbeddedResourceKey
{
    public EmbeddedResourceKey(string relativeResourceName)
        : base(typeof(T).Assembly, $"{typeof(T).Namespace}.{relativeResourceName}")
    {
    }
}
