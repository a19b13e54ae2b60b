// Stand-in for the systems management client's resource property bag (NationalInstruments.SystemsManagement).
using NationalInstruments.SystemApi;
using Newtonsoft.Json;

namespace NationalInstruments.SystemsManagement
{
    /// <summary>
    /// The property bag of one resource of a minion, with the URI that names the resource on it
    /// ("system" for the system itself).
    /// </summary>
    public class PropertyBagWithResourceUri
    {
        /// <summary>
        /// Pairs a resource URI with its property bag.
        /// </summary>
        /// <param name="resourceUri">The URI of the resource on its minion.</param>
        /// <param name="bag">The resource's properties.</param>
        public PropertyBagWithResourceUri(string resourceUri, PropertyBag bag)
        {
            ResourceUri = resourceUri;
            Bag = bag;
        }

        [JsonConstructor]
        private PropertyBagWithResourceUri()
        {
        }

        /// <summary>
        /// The URI of the resource on its minion.
        /// </summary>
        public string ResourceUri { get; set; }

        /// <summary>
        /// The resource's properties; never null after reading from JSON.
        /// </summary>
        public PropertyBag Bag { get; set; } = new PropertyBag();
    }
}
