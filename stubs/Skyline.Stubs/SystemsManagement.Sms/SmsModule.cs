// Stand-in for the systems management client's resource functions (NationalInstruments.SystemsManagement.Sms).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace NationalInstruments.SystemsManagement.Sms
{
    /// <summary>
    /// Resource functions run on a minion as jobs through the systems management service.
    /// </summary>
    public static class SmsModule
    {
        /// <summary>
        /// Runs a refresh job on a minion: its resources are read again for the tags asked for,
        /// and the values read come back, one bag per resource. The service also keeps them as the
        /// minion's cached bags.
        /// </summary>
        /// <param name="systemsManager">The systems manager that sends the job.</param>
        /// <param name="minionId">The minion to run the job on.</param>
        /// <param name="resources">The resources to read and the tags to read from each.</param>
        /// <param name="options">How long the job may take; the defaults when null.</param>
        /// <returns>The job's result; not successful when the job failed on the minion.</returns>
        /// <exception cref="SystemsManagementException">The service did not answer in time or
        /// answered with an error.</exception>
        public static Task<PopulateOrRefreshFunctionResult> PopulateOrRefreshAsync(ISystemsManager systemsManager, string minionId,
            IEnumerable<ResourceTags> resources, JobOptions options)
        {
            if (systemsManager == null)
            {
                throw new ArgumentNullException(nameof(systemsManager));
            }

            if (string.IsNullOrEmpty(minionId))
            {
                throw new ArgumentException("A refresh job needs a minion.", nameof(minionId));
            }

            if (resources == null)
            {
                throw new ArgumentNullException(nameof(resources));
            }

            return systemsManager.RunPopulateOrRefreshJobAsync(minionId, resources.ToList(), options ?? new JobOptions());
        }
    }
}
