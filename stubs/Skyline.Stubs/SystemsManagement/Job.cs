// Stand-in for the systems management client's job record (NationalInstruments.SystemsManagement).
namespace NationalInstruments.SystemsManagement
{
    /// <summary>
    /// A job the systems management service runs on a minion: a resource function, such as a
    /// self-calibration or a property refresh, and how it went.
    /// </summary>
    public class Job
    {
        /// <summary>
        /// The job's identifier.
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// The identifier of the minion the job runs on.
        /// </summary>
        public string MinionId { get; set; }

        /// <summary>
        /// The name of the resource function the job runs.
        /// </summary>
        public string ResourceFunction { get; set; }

        /// <summary>
        /// The job's state.
        /// </summary>
        public JobState State { get; set; }
    }
}
