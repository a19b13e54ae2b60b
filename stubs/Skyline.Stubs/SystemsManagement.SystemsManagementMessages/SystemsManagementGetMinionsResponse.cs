// Stand-in for the systems management message types (NationalInstruments.SystemsManagement.SystemsManagementMessages).
using System.Collections.Generic;
using System.Linq;
using NationalInstruments.Skyline.MessageBus;
using Newtonsoft.Json;

namespace NationalInstruments.SystemsManagement.SystemsManagementMessages
{
    /// <summary>
    /// The answer to a <see cref="SystemsManagementGetMinionsRequest"/>: the minions asked for,
    /// with their grains, connection information and cached property bags; empty when the one
    /// minion asked for is unknown.
    /// </summary>
    public class SystemsManagementGetMinionsResponse : ResponseMessage
    {
        /// <summary>
        /// Answers a request with minions.
        /// </summary>
        /// <param name="request">The request answered.</param>
        /// <param name="minions">The minions asked for.</param>
        public SystemsManagementGetMinionsResponse(SystemsManagementGetMinionsRequest request, IEnumerable<Minion> minions)
            : base(request)
        {
            Minions = (minions ?? Enumerable.Empty<Minion>()).ToList();
        }

        [JsonConstructor]
        private SystemsManagementGetMinionsResponse()
        {
        }

        /// <summary>
        /// The minions asked for.
        /// </summary>
        public List<Minion> Minions { get; set; } = new List<Minion>();
    }
}
