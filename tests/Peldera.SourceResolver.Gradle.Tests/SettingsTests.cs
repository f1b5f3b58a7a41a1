/*
 * Reads modules from settings.gradle through the container's project builder, given the project
 * folder, the root folder relative to it and the settings path. One test covers comments,
 * includeFlat and a custom build file name. The other checks that findProject renames match whole
 * module names.
 */
using Autofac;
using Peldera.Logging;
using Peldera.Logging.Abstractions;
using Peldera.SourceResolver.Infrastructure.ScanArgumentsConfiguration;
using Xunit;

namespace Peldera.SourceResolver.Gradle.Tests;

public class SettingsTests
{
    [Fact]
    public void ModulesComeFromIncludesWithoutCommentsWithFlatAndCustomBuildFiles()
    {
        // The commented-out include must yield no module; includeFlat places shared next to root
        // rather than inside it, and web's build file is renamed.
        using var project = new TestProject()
            .Write("root/settings.gradle", "// include ':ghost'\ninclude ':core', ':web' /* two */\nincludeFlat 'shared'\nproject(':web').buildFileName = 'web.gradle'\n")
            .Write("root/core/build.gradle", "").Write("root/web/web.gradle", "").Write("shared/build.gradle", "");
        using var container = ResolverHost.Host.BuildContainer(new ScanArguments(), new TextLogger(LogLevel.Warning));

        var modules = container.Resolve<IProjectBuilder>().GetProjectModules(project.Dir, "root", "root/settings.gradle").Result;

        // Modules come out in the order the settings file names them.
        Assert.Equal(new[] { "core root/core/build.gradle", "web root/web/web.gradle", "shared shared/build.gradle" },
            modules.Select(m => $"{m.Name} {m.ManifestFile}"));
    }

    [Fact]
    public void EachFindProjectLineRenamesOnlyItsOwnModule()
    {
        // lib is a prefix of libx, so renaming libx must leave lib untouched.
        using var project = new TestProject()
            .Write("root/settings.gradle", "include ':lib', ':libx', ':web'\nfindProject(':libx').name = 'x'\nfindProject(':web').name = 'site'\n")
            .Write("root/lib/build.gradle", "").Write("root/libx/build.gradle", "").Write("root/web/build.gradle", "");
        using var container = ResolverHost.Host.BuildContainer(new ScanArguments(), new TextLogger(LogLevel.Warning));

        var modules = container.Resolve<IProjectBuilder>().GetProjectModules(project.Dir, "root", "root/settings.gradle").Result;

        // Renamed modules keep their manifest in the folder of the original name.
        Assert.Equal(new[] { "lib root/lib/build.gradle", "x root/libx/build.gradle", "site root/web/build.gradle" },
            modules.Select(m => $"{m.Name} {m.ManifestFile}"));
    }
}
