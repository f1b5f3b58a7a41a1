/*
 * Runs shell command requests, returning full results or just success.
 */
namespace Peldera.SourceResolver.CommandExecution;

public interface ICommandExecutor
{
    Task<CommandResult> ExecuteCommand(CommandRequest request);
    Task<bool> IsCommandSuccessfullyExecuted(CommandRequest request);
}
