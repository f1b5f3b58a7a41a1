/*
 * Holds one prerequisite step: the command text, the function that runs it, the predicate deciding
 * whether its result counts as failure, and a fallback that may be null, applied before the next
 * step runs.
 */
using System;
using System.Threading.Tasks;
using Peldera.SourceResolver.CommandExecution;
using Peldera.SourceResolver.Gradle.GradleWrapperFallbacks;

namespace Peldera.SourceResolver.Gradle.PreRequisiteChecker
{
    public sealed class PreRequisite : IPreRequisite
    {
        public string Command { get; }
        public Func<string, Task<CommandResult>> ExecuteCommand { get; }
        public Func<CommandResult, bool> FailCondition { get; }
        public IFallback Fallback { get; }

        public PreRequisite(string command,
            Func<string, Task<CommandResult>> executeCommand,
            Func<CommandResult, bool> failCondition,
            IFallback fallback)
        {
            Command = command;
            ExecuteCommand = executeCommand;
            FailCondition = failCondition;
            Fallback = fallback;
        }
    }
}
