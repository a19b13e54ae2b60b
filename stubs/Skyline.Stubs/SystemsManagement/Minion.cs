// Stand-in for the systems management client's minion (NationalInstruments.SystemsManagement).
using System.Collections.Generic;
using NationalInstruments.SystemsManagement.Core;
using Newtonsoft.Json;

namespace NationalInstruments.SystemsManagement
{
    /// <summary>
    /// A system managed by the systems management service: its grains, how it is connected, and
    /// the property bags of its resources as the service last read them.
    /// </summary>
    public class Minion
    {
        /// <summary>
        /// The minion's identifier.
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// Facts about the system by name, such as "localhost" for its host name; read from JSON
        /// as a <see cref="Dictionary{TKey,TValue}"/> of string to object.
        /// </summary>
        [JsonProperty(ObjectCreationHandling = ObjectCreationHandling.Replace)]
        public IDictionary<string, object> Grains { get; set; } = new Dictionary<string, object>();

        /// <summary>
        /// How the minion is connected.
        /// </summary>
        public ConnectionInformation ConnectionInformation { get; set; } = new ConnectionInformation();

        /// <summary>
        /// The property bags of the minion's resources.
        /// </summary>
        [JsonProperty(ObjectCreationHandling = ObjectCreationHandling.Replace)]
        public IEnumerable<PropertyBagWithResourceUri> BagsWithResourceUris { get; set; } = new List<PropertyBagWithResourceUri>();
    }
}
