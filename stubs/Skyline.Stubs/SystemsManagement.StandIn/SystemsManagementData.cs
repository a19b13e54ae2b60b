// Stand-in for the systems management service: the form of the JSON data file it reads its systems from.
using System.Collections.Generic;
using Newtonsoft.Json;

namespace NationalInstruments.SystemsManagement.StandIn
{
    /// <summary>
    /// What the systems management stand-in knows, as its JSON data file holds it: the minions in
    /// the form <see cref="Minion"/> is read in (grains, connection information, resource property
    /// bags), the jobs run on them, and the keywords and properties of their resources.
    /// </summary>
    public class SystemsManagementData
    {
        /// <summary>
        /// The systems, each with the property bags of its resources.
        /// </summary>
        [JsonProperty(ObjectCreationHandling = ObjectCreationHandling.Replace)]
        public List<Minion> Minions { get; set; } = new List<Minion>();

        /// <summary>
        /// The jobs run on the systems; refresh jobs the stand-in runs are added.
        /// </summary>
        [JsonProperty(ObjectCreationHandling = ObjectCreationHandling.Replace)]
        public List<Job> Jobs { get; set; } = new List<Job>();

        /// <summary>
        /// The keywords and properties of resources; a resource not listed has none.
        /// </summary>
        [JsonProperty(ObjectCreationHandling = ObjectCreationHandling.Replace)]
        public List<ResourceMetadata> Metadata { get; set; } = new List<ResourceMetadata>();
    }
}
