namespace Peldera.SourceResolver.Garvirio;

/// <summary>
/// Marks this plug-in's assembly for the registrar module's type scan.
/// </summary>
public sealed class AssemblyAnchor
{
}
