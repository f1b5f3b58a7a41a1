/*
 * Marker type with a private constructor, used as a resource-key type argument.
 */
namespace Peldera.SourceResolver.Gradle.Fallback.Templates
{
    public sealed class NamespaceProvider
    {
        private NamespaceProvider()
        {
        }
    }
}
