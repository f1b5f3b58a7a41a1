/*
 * Creates PreRequisite instances from their four parts behind an interface, so callers can
 * substitute another implementation of the factory.
 */
using System;
using System.Threading.Tasks;
using Peldera.SourceResolver.CommandExecution;
using Peldera.SourceResolver.Gradle.GradleWrapperFallbacks;

namespace Peldera.SourceResolver.Gradle.PreRequisiteChecker
{
    public sealed class GradlePreRequisiteCheckerFactory : IGradlePreRequisiteCheckerFactory
    {
        public IPreRequisite Create(string command,
            Func<string, Task<CommandResult>> executeCommand,
            Func<CommandResult, bool> failCondition,
            IFallback fallback)
        {
            return new PreRequisite(command, executeCommand, failCondition, fallback);
        }
    }
}
