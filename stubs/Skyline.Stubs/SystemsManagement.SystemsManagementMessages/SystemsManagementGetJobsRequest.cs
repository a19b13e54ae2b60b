// Stand-in for the systems management message types (NationalInstruments.SystemsManagement.SystemsManagementMessages).
using NationalInstruments.Skyline.MessageBus;

namespace NationalInstruments.SystemsManagement.SystemsManagementMessages
{
    /// <summary>
    /// Asks the systems management service for the jobs that match a filter. Answered with a
    /// <see cref="SystemsManagementGetJobsResponse"/>.
    /// </summary>
    public class SystemsManagementGetJobsRequest : RequestMessage
    {
        /// <summary>
        /// Asks for every job.
        /// </summary>
        public SystemsManagementGetJobsRequest()
        {
        }

        /// <summary>
        /// Asks for the jobs that match a filter.
        /// </summary>
        /// <param name="jobId">The job's identifier; null matches any.</param>
        /// <param name="resourceFunction">The job's resource function; null matches any.</param>
        public SystemsManagementGetJobsRequest(string jobId, string resourceFunction)
        {
            JobId = jobId;
            ResourceFunction = resourceFunction;
        }

        /// <summary>
        /// The identifier of the job asked for; null matches any.
        /// </summary>
        public string JobId { get; set; }

        /// <summary>
        /// The resource function of the jobs asked for; null matches any.
        /// </summary>
        public string ResourceFunction { get; set; }
    }
}
