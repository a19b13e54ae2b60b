// Stand-in for the systems management message types (NationalInstruments.SystemsManagement.SystemsManagementMessages).
using System.Collections.Generic;
using System.Linq;
using NationalInstruments.Skyline.MessageBus;
using Newtonsoft.Json;

namespace NationalInstruments.SystemsManagement.SystemsManagementMessages
{
    /// <summary>
    /// The answer to a <see cref="SystemsManagementPopulateOrRefreshRequest"/>: how the refresh
    /// job went and what it read.
    /// </summary>
    public class SystemsManagementPopulateOrRefreshResponse : ResponseMessage
    {
        /// <summary>
        /// Answers a request with the job's result.
        /// </summary>
        /// <param name="request">The request answered.</param>
        /// <param name="jobId">The identifier of the job that ran.</param>
        /// <param name="success">Whether the job ran to the end.</param>
        /// <param name="returnCode">The job's return code; negative when it failed.</param>
        /// <param name="resources">The properties read, one bag per resource.</param>
        public SystemsManagementPopulateOrRefreshResponse(SystemsManagementPopulateOrRefreshRequest request, string jobId, bool success,
            int returnCode, IEnumerable<PropertyBagWithResourceUri> resources)
            : base(request)
        {
            JobId = jobId;
            Success = success;
            ReturnCode = returnCode;
            Resources = (resources ?? Enumerable.Empty<PropertyBagWithResourceUri>()).ToList();
        }

        [JsonConstructor]
        private SystemsManagementPopulateOrRefreshResponse()
        {
        }

        /// <summary>
        /// The identifier of the job that ran.
        /// </summary>
        public string JobId { get; set; }

        /// <summary>
        /// Whether the job ran to the end.
        /// </summary>
        public bool Success { get; set; }

        /// <summary>
        /// The job's return code; negative when it failed.
        /// </summary>
        public int ReturnCode { get; set; }

        /// <summary>
        /// The properties read, one bag per resource asked for that the minion has, each holding
        /// the tags asked for that the resource has.
        /// </summary>
        public List<PropertyBagWithResourceUri> Resources { get; set; } = new List<PropertyBagWithResourceUri>();
    }
}
