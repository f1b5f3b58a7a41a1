namespace Peldera.SourceResolver.Gradle;

/// <summary>
/// Marks this assembly for the registrar module's assembly scan.
/// </summary>
public sealed class AssemblyAnchor
{
}
