using System.ComponentModel;
using System.Diagnostics;

namespace Peldera.SourceResolver.CommandExecution;

/// <summary>
/// Runs the whole command line through the operating system's shell (/bin/sh -c, or cmd /c on
/// Windows). A non-zero exit is returned, never thrown; output and error come back trimmed.
/// </summary>
public sealed class CommandExecutor : ICommandExecutor
{
    public async Task<CommandResult> ExecuteCommand(CommandRequest request)
    {
        var startInfo = System.OperatingSystem.IsWindows()
            ? new ProcessStartInfo("cmd") { ArgumentList = { "/c", request.Command } }
            : new ProcessStartInfo("/bin/sh") { ArgumentList = { "-c", request.Command } };
        startInfo.RedirectStandardOutput = true;
        startInfo.RedirectStandardError = true;
        startInfo.RedirectStandardInput = true;
        startInfo.UseShellExecute = false;
        if (!string.IsNullOrEmpty(request.WorkingDirectory))
        {
            startInfo.WorkingDirectory = request.WorkingDirectory;
        }

        foreach (var (name, value) in request.EnvironmentVariables)
        {
            startInfo.Environment[name] = value;
        }

        using var process = Process.Start(startInfo)!;
        process.StandardInput.Close();
        // Both streams are drained at once so that a full pipe on one cannot block the process.
        var output = process.StandardOutput.ReadToEndAsync();
        var error = process.StandardError.ReadToEndAsync();
        await process.WaitForExitAsync();
        return new CommandResult(process.ExitCode, (await output).Trim(), (await error).Trim());
    }

    public async Task<bool> IsCommandSuccessfullyExecuted(CommandRequest request)
    {
        try
        {
            return (await ExecuteCommand(request)).ExitCode == 0;
        }
        catch (Win32Exception)
        {
            // The shell itself or the working directory could not be used.
            return false;
        }
    }
}
