// Stand-in for the systems management message types (NationalInstruments.SystemsManagement.SystemsManagementMessages).
using System.Collections.Generic;
using System.Linq;
using NationalInstruments.Skyline.MessageBus;
using NationalInstruments.SystemsManagement.Sms;

namespace NationalInstruments.SystemsManagement.SystemsManagementMessages
{
    /// <summary>
    /// Asks the systems management service to run a refresh job on a minion: to read the named
    /// properties of its resources. Answered, once the job is done, with a
    /// <see cref="SystemsManagementPopulateOrRefreshResponse"/>.
    /// </summary>
    public class SystemsManagementPopulateOrRefreshRequest : RequestMessage
    {
        /// <summary>
        /// Creates an empty request, to be filled in.
        /// </summary>
        public SystemsManagementPopulateOrRefreshRequest()
        {
        }

        /// <summary>
        /// Asks for a refresh job.
        /// </summary>
        /// <param name="minionId">The minion to run the job on.</param>
        /// <param name="resources">The resources to read and the tags to read from each.</param>
        /// <param name="timeout">How long, in seconds, the job may take.</param>
        public SystemsManagementPopulateOrRefreshRequest(string minionId, IEnumerable<ResourceTags> resources, int timeout)
        {
            MinionId = minionId;
            Resources = (resources ?? Enumerable.Empty<ResourceTags>()).ToList();
            Timeout = timeout;
        }

        /// <summary>
        /// The minion to run the job on.
        /// </summary>
        public string MinionId { get; set; }

        /// <summary>
        /// The resources to read and the tags to read from each.
        /// </summary>
        public List<ResourceTags> Resources { get; set; } = new List<ResourceTags>();

        /// <summary>
        /// How long, in seconds, the job may take; the sender stops waiting after that.
        /// </summary>
        public int Timeout { get; set; }
    }
}
