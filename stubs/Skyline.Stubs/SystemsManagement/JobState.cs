// Stand-in for the systems management client's job states (NationalInstruments.SystemsManagement).
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace NationalInstruments.SystemsManagement
{
    /// <summary>
    /// The state of a job run on a minion. In JSON it is written as its name.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum JobState
    {
        /// <summary>
        /// The job is running.
        /// </summary>
        Running,

        /// <summary>
        /// The job finished and succeeded.
        /// </summary>
        Completed,

        /// <summary>
        /// The job finished and failed.
        /// </summary>
        Failed
    }
}
