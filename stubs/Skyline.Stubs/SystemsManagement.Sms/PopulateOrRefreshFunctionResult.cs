// Stand-in for the systems management client's refresh job result (NationalInstruments.SystemsManagement.Sms).
using System.Collections.Generic;
using System.Linq;

namespace NationalInstruments.SystemsManagement.Sms
{
    /// <summary>
    /// What a refresh job read from a minion's resources.
    /// </summary>
    public class PopulateOrRefreshFunctionResult
    {
        /// <summary>
        /// Creates the result.
        /// </summary>
        /// <param name="success">Whether the job ran to the end.</param>
        /// <param name="returnCode">The job's return code; negative when it failed.</param>
        /// <param name="resources">The properties read, one bag per resource.</param>
        public PopulateOrRefreshFunctionResult(bool success, int returnCode, IEnumerable<PropertyBagWithResourceUri> resources)
        {
            Success = success;
            ReturnCode = returnCode;
            Resources = (resources ?? Enumerable.Empty<PropertyBagWithResourceUri>()).ToList();
        }

        /// <summary>
        /// Whether the job ran to the end.
        /// </summary>
        public bool Success { get; }

        /// <summary>
        /// The job's return code; negative when it failed.
        /// </summary>
        public int ReturnCode { get; }

        /// <summary>
        /// The properties read, one bag per resource, holding only the tags the resource has of
        /// those asked for; empty when the job failed.
        /// </summary>
        public IEnumerable<PropertyBagWithResourceUri> Resources { get; }
    }
}
