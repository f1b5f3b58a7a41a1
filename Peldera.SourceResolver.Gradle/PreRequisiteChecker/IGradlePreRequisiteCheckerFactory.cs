/*
 * Contract for building an IPreRequisite from a command, an async function that runs it, a failure
 * test on the result, and a fallback.
 */
using System;
using System.Threading.Tasks;
using Peldera.SourceResolver.CommandExecution;
using Peldera.SourceResolver.Gradle.GradleWrapperFallbacks;

namespace Peldera.SourceResolver.Gradle.PreRequisiteChecker
{
    public interface IGradlePreRequisiteCheckerFactory
    {
        IPreRequisite Create(string command, Func<string, Task<CommandResult>> executeCommand, Func<CommandResult, bool> failCondition, IFallback fallback);
    }
}
