using Peldera.Logging.Abstractions.Interfaces;

namespace Peldera.SourceResolver.PackageManagersDomain.Exceptions;

/// <summary>
/// A package manager failure with the status it gives the result, the module type, and the
/// command with its error and output.
/// </summary>
public abstract class PackageManagerException : Exception
{
    public DependencyResolverStatus Status { get; }
    public ResolvingModuleType ResolvingModuleType { get; set; }
    public string Command { get; set; }
    public string Error { get; set; }
    public string Output { get; set; }

    protected PackageManagerException(string message, ResolvingModuleType resolvingModuleType, DependencyResolverStatus status,
        string command = null, string error = null, string output = null) : base(message)
    {
        ResolvingModuleType = resolvingModuleType;
        Status = status;
        Command = command;
        Error = error;
        Output = output;
    }

    public void Log(IExtendedLogger logger)
    {
        logger.Error($"{GetType().Name}: {Message} (status {Status}, module type {ResolvingModuleType}){Environment.NewLine}" +
                     $"Command: {Command}{Environment.NewLine}Error: {Error}{Environment.NewLine}Output: {Output}");
    }
}
