/*
 * Contract for a single synchronous fallback action, run through Apply.
 */
namespace Peldera.SourceResolver.Gradle.GradleWrapperFallbacks
{
    public interface IFallback
    {
        void Apply();
    }
}
