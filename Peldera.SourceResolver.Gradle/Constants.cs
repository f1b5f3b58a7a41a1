/*
 * Shared constants for the Gradle resolver: manifest, settings and properties file names, a
 * command-argument format, environment variable names, version thresholds and regex group keys.
 */
namespace Peldera.SourceResolver.Gradle
{
    public static class Constants
    {
        public const string ManifestFileName = "build.gradle";
        public const string KtsManifestFileName = "build.gradle.kts";
        public const string SettingsFileName = "settings.gradle";
        public const string PropertiesFile = "gradle.properties";
        /// <summary>
        /// Composite format string whose single {0} slot the caller fills.
        /// </summary>
        public const string GradleDependencyTreeRunArgumentsFormat = "-q --no-daemon {0}";
        public const string GradleIgnoreProxyFlags = "-Dhttp.proxyHost -Dhttps.proxyHost";

        public const string Java8HomeVarName = "JAVA_HOME_8";
        public const string JavaHomeVarName = "JAVA_HOME";

        public const int MinGradleVersionForJavaAbove8 = 5;
        public const int Java8Version = 8;

        public const string VersionGroupKey = "Version";
        public const string SecondaryVersionGroupKey = "SecondaryVersion";
    }
}
