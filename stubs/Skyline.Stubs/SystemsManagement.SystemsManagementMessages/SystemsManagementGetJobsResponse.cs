// Stand-in for the systems management message types (NationalInstruments.SystemsManagement.SystemsManagementMessages).
using System.Collections.Generic;
using System.Linq;
using NationalInstruments.Skyline.MessageBus;
using Newtonsoft.Json;

namespace NationalInstruments.SystemsManagement.SystemsManagementMessages
{
    /// <summary>
    /// The answer to a <see cref="SystemsManagementGetJobsRequest"/>: the jobs that match its
    /// filter.
    /// </summary>
    public class SystemsManagementGetJobsResponse : ResponseMessage
    {
        /// <summary>
        /// Answers a request with jobs.
        /// </summary>
        /// <param name="request">The request answered.</param>
        /// <param name="jobs">The jobs that match its filter.</param>
        public SystemsManagementGetJobsResponse(SystemsManagementGetJobsRequest request, IEnumerable<Job> jobs)
            : base(request)
        {
            Jobs = (jobs ?? Enumerable.Empty<Job>()).ToList();
        }

        [JsonConstructor]
        private SystemsManagementGetJobsResponse()
        {
        }

        /// <summary>
        /// The jobs that match the filter.
        /// </summary>
        public List<Job> Jobs { get; set; } = new List<Job>();
    }
}
