/*
 * Groups the build.gradle and build.gradle.kts files found in a scan into Gradle resolution units.
 * GenerateResolveOptions repeatedly picks a main build file and asks the project builder for the
 * submodules in its settings file. It filters them by the scan arguments and stores the result
 * under the main file's relative path. Module build files claimed by a main file leave the pending
 * list and go into IgnoreFiles, so they are not picked again. A failure on one main file is
 * logged, and that file and any known modules are skipped.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Peldera.Infra;
using Peldera.Logging.Abstractions.Interfaces;
using Peldera.SourceResolver.Gradle.Models;
using Peldera.SourceResolver.Infrastructure.ScanArgumentsConfiguration;
using Peldera.SourceResolver.PackageManagersDomain.DependencyResolution;
using Peldera.SourceResolver.PackageManagersDomain.NewTreeBuilder;
using MoreLinq;

namespace Peldera.SourceResolver.Gradle
{
    public sealed class GradleResolveOptionsAnalyzer : IResolveOptionsAnalyzer
    {
        private readonly IExtendedLogger _logger;
        private readonly IProjectBuilder _projectBuilder;

        private const string GradleBuildFile = "build.gradle";
        private const string GradleBuildKtsFile = "build.gradle.kts";
        private const string SettingsGradleFile = "settings.gradle";
        private const string SettingsGradleKtsFile = "settings.gradle.kts";

        public GradleResolveOptionsAnalyzer(IExtendedLogger logger, IProjectBuilder projectBuilder)
        {
            this._logger = logger;
            this._projectBuilder = projectBuilder;
        }

        public async Task<DependencyResolutionConfiguration> GenerateResolveOptions(IEnumerable<string> relativeFilePaths, string baseDirectory, IScanArguments scanArguments)
        {
            var resolveConfiguration = new DependencyResolutionConfiguration();
            // File names are lowercased before comparing, so Build.Gradle also counts; the
            // directory part keeps its case.
            var buildGradleFiles = relativeFilePaths.Where(c => Path.GetFileName(c).ToLower().Equals(GradleBuildFile) || Path.GetFileName(c).ToLower().Equals(GradleBuildKtsFile)).ToList();
            while (buildGradleFiles.Any())
            {
                // Files with a settings.gradle or settings.gradle.kts in their own directory come
                // first, then shorter paths; for example build.gradle beside settings.gradle wins
                // over app/build.gradle, whose directory has none.
                var mainGradleFilePath = buildGradleFiles.OrderByDescending(f => SettingsFileExist(f, relativeFilePaths)).ThenBy(c => c.Length).FirstOrDefault() ?? string.Empty;
                GradleResolveOptions resolveOptions = null;
                try
                {
                    this._logger.Debug($"Found main gradle: {mainGradleFilePath}");
                    resolveOptions = await this.GetGradleResolveConfigurationForSingleFile(relativeFilePaths, mainGradleFilePath, baseDirectory);
                    var gradleModuleFiles = resolveOptions.Modules.Select(m => m.ManifestFile).ToList();

                    resolveConfiguration.IgnoreFiles.AddRange(gradleModuleFiles);

                    this._logger.Info($"Modules found: {string.Join(", ", resolveOptions.Modules)}");
                    // With an include list, only the listed modules remain and the ignore list is
                    // not applied; without one, ignored modules are removed from the list in
                    // place.
                    if (scanArguments.GradleModulesToInclude.IsNullOrEmpty())
                    {
                        GradleResolveOptionsAnalyzer.RemoveUnwantedModules(scanArguments, resolveOptions.Modules);
                    }
                    else
                    {
                        resolveOptions.Modules = GradleResolveOptionsAnalyzer.IncludeWantedModules(scanArguments, resolveOptions.Modules);
                    }

                    resolveOptions.Modules.ForEach((mod) => this._logger.Info($"Module {mod.Name} included!"));

                    // A key seen again is overwritten, so the last options computed for a main
                    // file win.
                    if (!resolveConfiguration.FileResolveConfigurations.ContainsKey(mainGradleFilePath))
                    {
                        resolveConfiguration.FileResolveConfigurations.Add(mainGradleFilePath, resolveOptions);
                    }
                    else
                    {
                        resolveConfiguration.FileResolveConfigurations[mainGradleFilePath] = resolveOptions;
                        this._logger.Debug($"Replaced resolveOptions for {mainGradleFilePath}");
                    }
                    // Each pass removes at least the main file, either here or in the catch, so
                    // the loop always ends.
                    buildGradleFiles.Remove(mainGradleFilePath);
                    foreach (var fileToIgnore in gradleModuleFiles)
                    {
                        buildGradleFiles.Remove(fileToIgnore);
                    }
                }
                catch (Exception ex)
                {
                    buildGradleFiles.Remove(mainGradleFilePath);
                    this._logger.Error($"Fail to add {mainGradleFilePath} to resolution", ex);
                    // resolveOptions is null when reading the modules threw, so only failures
                    // after that point can skip the modules already found.
                    resolveOptions?.Modules.ForEach(m =>
                    {
                        this._logger.Error($"Fail to add module: {m.Name} to resolution", ex);
                        buildGradleFiles.Remove(m.ManifestFile);
                    });
                }
            }
            return resolveConfiguration;
        }

        private bool SettingsFileExist(string relativePath, IEnumerable<string> files)
        {
            // A file at the scan root has an empty directory, so the settings file is looked up
            // under its bare name.
            var basePath = Path.GetDirectoryName(relativePath) ?? string.Empty;
            return GetSettingsGradleFiles(files, basePath).Any();
        }

        private async Task<GradleResolveOptions> GetGradleResolveConfigurationForSingleFile(IEnumerable<string> files, string gradleBuild, string projectDirectory)
        {
            // The wrapper check needs the absolute directory of the build file, while the settings
            // lookup below stays relative.
            var gradleDirectory = Path.GetDirectoryName(Path.Combine(projectDirectory, gradleBuild));
            var useGradleWrapper = GradleWrapperUtil.IsWrapperInstalled(gradleDirectory);
            var basePath = Path.GetDirectoryName(gradleBuild) ?? string.Empty;
            var settingsFile = GetSettingsGradleFiles(files, basePath).FirstOrDefault();
            var modules = (await this._projectBuilder.GetProjectModules(projectDirectory, basePath, settingsFile)).ToList();

            return new GradleResolveOptions(useGradleWrapper, gradleBuild, modules);
        }

        private static IEnumerable<string> GetSettingsGradleFiles(IEnumerable<string> files, string basePath)
        {
            // Paths are compared as exact strings, so they match only when written the same way
            // Path.Combine builds them.
            return files.Where(c => c == Path.Combine(basePath, SettingsGradleFile) || c == Path.Combine(basePath, SettingsGradleKtsFile));
        }

        private static List<GradleModule> IncludeWantedModules(IScanArguments scanArguments, IEnumerable<GradleModule> modules)
        {
            // Keeps modules whose name equals an entry exactly, in discovery order; Distinct drops
            // repeats as GradleModule equality defines them.
            return modules.Where(x => scanArguments.GradleModulesToInclude.Any(y => x.Name == y)).Distinct().ToList();
        }

        private static void RemoveUnwantedModules(IScanArguments scanArguments, List<GradleModule> modules)
        {
            if (scanArguments.GradleModulesToIgnore.IsNullOrEmpty()) return;

            scanArguments.GradleModulesToIgnore.ForEach(moduleToIgnore =>
            {
                // Only the first module carrying each ignored name is removed.
                var index = modules.FindIndex(x => x.Name == moduleToIgnore);
                if (index >= 0)
                    modules.RemoveAt(index);
            });
        }
    }
}
