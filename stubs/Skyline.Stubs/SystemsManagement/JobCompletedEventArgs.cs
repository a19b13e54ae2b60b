// Stand-in for the systems management client's job completion event data (NationalInstruments.SystemsManagement).
using System;

namespace NationalInstruments.SystemsManagement
{
    /// <summary>
    /// Tells that a job on a minion finished; <see cref="ISystemsManager.GetJobsAsync"/> gives its
    /// function and state.
    /// </summary>
    public class JobCompletedEventArgs : EventArgs
    {
        /// <summary>
        /// Creates the event data.
        /// </summary>
        /// <param name="jobId">The identifier of the job that finished.</param>
        /// <param name="minionId">The identifier of the minion it ran on.</param>
        public JobCompletedEventArgs(string jobId, string minionId)
        {
            JobId = jobId;
            MinionId = minionId;
        }

        /// <summary>
        /// The identifier of the job that finished.
        /// </summary>
        public string JobId { get; }

        /// <summary>
        /// The identifier of the minion the job ran on.
        /// </summary>
        public string MinionId { get; }
    }
}
