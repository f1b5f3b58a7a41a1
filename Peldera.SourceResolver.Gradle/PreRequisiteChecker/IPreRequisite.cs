/*
 * Bundles one prerequisite check: the command text, the async function that runs it, the predicate
 * that judges a result to be a failure, and the fallback paired with the check.
 */
using System;
using System.Threading.Tasks;
using Peldera.SourceResolver.CommandExecution;
using Peldera.SourceResolver.Gradle.GradleWrapperFallbacks;

namespace Peldera.SourceResolver.Gradle.PreRequisiteChecker
{
    public interface IPreRequisite
    {
        public string Command { get; }
        public Func<string, Task<CommandResult>> ExecuteCommand { get; }
        public Func<CommandResult, bool> FailCondition { get; }
        public IFallback Fallback { get; }
    }
}
