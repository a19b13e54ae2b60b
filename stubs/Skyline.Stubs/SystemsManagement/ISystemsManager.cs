// Stand-in for the systems management client's interface (NationalInstruments.SystemsManagement).
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using NationalInstruments.SystemsManagement.Sms;

namespace NationalInstruments.SystemsManagement
{
    /// <summary>
    /// The client of the systems management service: asks it about minions and jobs, runs jobs
    /// through it, and raises its news as events. A failed call throws
    /// <see cref="SystemsManagementException"/>.
    /// </summary>
    public interface ISystemsManager
    {
        /// <summary>
        /// Raised when a minion changed.
        /// </summary>
        event EventHandler<MinionUpdatedEventArgs> MinionUpdated;

        /// <summary>
        /// Raised when a job on a minion finished.
        /// </summary>
        event EventHandler<JobCompletedEventArgs> JobCompleted;

        /// <summary>
        /// Gets every minion the service manages.
        /// </summary>
        /// <returns>The minions.</returns>
        Task<IEnumerable<Minion>> GetMinionsAsync();

        /// <summary>
        /// Gets one minion.
        /// </summary>
        /// <param name="minionId">The minion's identifier.</param>
        /// <returns>The minion; null when the service does not know it.</returns>
        Task<Minion> GetMinionAsync(string minionId);

        /// <summary>
        /// Gets the jobs that match a filter.
        /// </summary>
        /// <param name="jobId">The job's identifier; null matches any.</param>
        /// <param name="resourceFunction">The jobs' resource function; null matches any.</param>
        /// <returns>The matching jobs.</returns>
        Task<IEnumerable<Job>> GetJobsAsync(string jobId = null, string resourceFunction = null);

        /// <summary>
        /// Runs a refresh job on a minion and waits for its result; what
        /// <see cref="SmsModule.PopulateOrRefreshAsync"/> sends.
        /// </summary>
        /// <param name="minionId">The minion to run the job on.</param>
        /// <param name="resources">The resources to read and the tags to read from each.</param>
        /// <param name="options">How long the job may take.</param>
        /// <returns>The job's result.</returns>
        Task<PopulateOrRefreshFunctionResult> RunPopulateOrRefreshJobAsync(string minionId, IEnumerable<ResourceTags> resources,
            JobOptions options);
    }
}
