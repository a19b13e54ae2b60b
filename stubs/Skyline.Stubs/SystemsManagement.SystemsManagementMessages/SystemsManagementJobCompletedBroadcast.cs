// Stand-in for the systems management message types (NationalInstruments.SystemsManagement.SystemsManagementMessages).
using NationalInstruments.Skyline.MessageBus;

namespace NationalInstruments.SystemsManagement.SystemsManagementMessages
{
    /// <summary>
    /// Tells that a job on a minion finished. Published by the systems management service; raises
    /// <see cref="ISystemsManager.JobCompleted"/>.
    /// </summary>
    public class SystemsManagementJobCompletedBroadcast : BroadcastMessage
    {
        /// <summary>
        /// Creates an empty broadcast, to be filled in.
        /// </summary>
        public SystemsManagementJobCompletedBroadcast()
        {
        }

        /// <summary>
        /// Tells that a job finished.
        /// </summary>
        /// <param name="jobId">The job that finished.</param>
        /// <param name="minionId">The minion it ran on.</param>
        public SystemsManagementJobCompletedBroadcast(string jobId, string minionId)
        {
            JobId = jobId;
            MinionId = minionId;
        }

        /// <summary>
        /// The identifier of the job that finished.
        /// </summary>
        public string JobId { get; set; }

        /// <summary>
        /// The identifier of the minion the job ran on.
        /// </summary>
        public string MinionId { get; set; }
    }
}
