/*
 * Immutable value pairing a Gradle module name with its manifest file path, whose string form is
 * just the name.
 */
namespace Peldera.SourceResolver.Gradle.Models
{
    public sealed class GradleModule
    {
        public string Name { get; }
        public string ManifestFile { get; }

        public GradleModule(string name, string manifestFile)
        {
            Name = name;
            ManifestFile = manifestFile;
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
