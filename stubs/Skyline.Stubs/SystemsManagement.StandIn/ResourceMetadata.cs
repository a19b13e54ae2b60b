// Stand-in for the systems management service: the keywords and properties it keeps for a resource of a system.
using System.Collections.Generic;
using Newtonsoft.Json;

namespace NationalInstruments.SystemsManagement.StandIn
{
    /// <summary>
    /// The keywords and properties of one resource of a minion, as the systems management
    /// stand-in keeps them beside the resource's property bag (a bag holds only attribute tags).
    /// The salt runner function nisysmgmt.set_system_keywords_and_properties replaces them.
    /// </summary>
    public class ResourceMetadata
    {
        /// <summary>
        /// The identifier of the minion the resource is on.
        /// </summary>
        public string MinionId { get; set; }

        /// <summary>
        /// The URI of the resource on its minion ("system" for the system itself).
        /// </summary>
        public string ResourceUri { get; set; }

        /// <summary>
        /// The resource's keywords.
        /// </summary>
        [JsonProperty(ObjectCreationHandling = ObjectCreationHandling.Replace)]
        public List<string> Keywords { get; set; } = new List<string>();

        /// <summary>
        /// The resource's properties by name.
        /// </summary>
        [JsonProperty(ObjectCreationHandling = ObjectCreationHandling.Replace)]
        public Dictionary<string, string> Properties { get; set; } = new Dictionary<string, string>();
    }
}
