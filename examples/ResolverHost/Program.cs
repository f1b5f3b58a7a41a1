/*
 * Scans a folder of package manager manifests, taken from the first argument or else the current
 * directory, through a container built from default scan arguments and an Info-level text logger.
 * For each scan result it prints one status line and then that result's dependency tree.
 */
using Peldera.Logging;
using Peldera.Logging.Abstractions;
using Peldera.SourceResolver.Infrastructure.ScanArgumentsConfiguration;
using Peldera.SourceResolver.PackageManagersDomain.NewTreeBuilder;
using ResolverHost;

// Usage: ResolverHost <folder>. Prints each manifest's result and dependency tree; logs go to
// standard error.
var folder = Path.GetFullPath(args.Length > 0 ? args[0] : ".");
// The using declaration disposes the container only when the program ends, so it stays alive
// through the scan and the printing.
using var container = Host.BuildContainer(new ScanArguments(), new TextLogger(LogLevel.Info));
var results = await Host.Scan(container, folder);

foreach (var result in results)
{
    Console.WriteLine($"{result.PackageManagerFile} [{result.ResolvingModuleType}] {result.DependencyResolverStatus}" +
                      (result.IsPartialResult ? " (partial)" : string.Empty) +
                      (string.IsNullOrEmpty(result.Message) ? string.Empty : $" - {result.Message}"));
    Print(result.Dependencies, "  ");
}

if (results.Count == 0)
{
    Console.WriteLine($"No manifest found in {folder}");
}

// Prints the tree depth first, indenting each child two spaces more than its parent: top-level
// nodes get two spaces, their children four and grandchildren six.
static void Print(IEnumerable<DependencyNode> nodes, string indent)
{
    foreach (var node in nodes)
    {
        Console.WriteLine($"{indent}{node.Dependency.Name}:{node.Dependency.Version}{(node.Dependency.IsDevelopment ? " (dev)" : string.Empty)}");
        Print(node.Children, indent + "  ");
    }
}
