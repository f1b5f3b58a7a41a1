namespace Peldera.SourceResolver.CommandExecution;

/// <summary>
/// A command line run through the shell. Without a working directory it runs in the current one;
/// the environment variables are added over the inherited environment.
/// </summary>
public sealed class CommandRequest
{
    public string WorkingDirectory { get; }
    public string Command { get; }
    public IDictionary<string, string> EnvironmentVariables { get; }

    public CommandRequest(string command) : this(null, command)
    {
    }

    public CommandRequest(string workingDirectory, string command) : this(workingDirectory, command, null)
    {
    }

    public CommandRequest(string workingDirectory, string command, IDictionary<string, string> environmentVariables)
    {
        WorkingDirectory = workingDirectory;
        Command = command;
        EnvironmentVariables = environmentVariables ?? new Dictionary<string, string>();
    }
}
