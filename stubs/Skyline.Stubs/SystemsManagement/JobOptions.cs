// Stand-in for the systems management client's job options (NationalInstruments.SystemsManagement).
namespace NationalInstruments.SystemsManagement
{
    /// <summary>
    /// How a job is run.
    /// </summary>
    public class JobOptions
    {
        /// <summary>
        /// How long, in seconds, the job may take before its caller stops waiting; 60 unless set.
        /// </summary>
        public int Timeout { get; set; } = 60;
    }
}
