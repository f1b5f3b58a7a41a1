/*
 * Runs an ordered chain of prerequisite commands until one passes. Each entry executes its command
 * and tests the result with its own fail condition. A passing entry ends the chain, a failing one
 * applies its fallback so the next entry runs in the changed setup, and failure of the last entry
 * throws a PrerequisiteException carrying its command, error and output.
 */
using System.Threading.Tasks;
using Peldera.SourceResolver.PackageManagersDomain.Exceptions;
using Peldera.SourceResolver.PackageManagersDomain;

namespace Peldera.SourceResolver.Gradle.PreRequisiteChecker
{
    public sealed class GradlePreRequisiteChecker
    {
        private readonly IPreRequisite[] _preRequisites;

        public GradlePreRequisiteChecker(params IPreRequisite[] preRequisites)
        {
            _preRequisites = preRequisites;
        }

        public async Task Check()
        {
            for (var i = 0; i < _preRequisites.Length; i++)
            {
                var preRequisite = _preRequisites[i];
                var result = await preRequisite.ExecuteCommand(preRequisite.Command);
                if (preRequisite.FailCondition(result))
                {
                    // The last entry's fallback is never applied, and with no entries Check does
                    // nothing.
                    if (i + 1 == _preRequisites.Length)
                    {
                        throw new PrerequisiteException("Could not install the required gradle wrapper version", ResolvingModuleType.Gradle, preRequisite.Command, result.Error, result.Output);
                    }
                    preRequisite.Fallback?.Apply();
                    continue;
                }
                break;
            }
        }
    }
}
