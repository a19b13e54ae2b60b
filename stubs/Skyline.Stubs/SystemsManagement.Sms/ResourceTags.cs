// Stand-in for the systems management client's refresh job request data (NationalInstruments.SystemsManagement.Sms).
using System.Collections.Generic;
using System.Linq;
using NationalInstruments.SystemApi;
using Newtonsoft.Json;

namespace NationalInstruments.SystemsManagement.Sms
{
    /// <summary>
    /// The properties a refresh job is to read from one resource of a minion.
    /// </summary>
    public class ResourceTags
    {
        /// <summary>
        /// Names the properties to read from a resource.
        /// </summary>
        /// <param name="resourceUri">The URI of the resource on its minion.</param>
        /// <param name="tags">The tags of the properties to read; each is kept once.</param>
        public ResourceTags(string resourceUri, IEnumerable<AttributeTag> tags)
        {
            ResourceUri = resourceUri;
            Tags = (tags ?? Enumerable.Empty<AttributeTag>()).Distinct().ToList();
        }

        [JsonConstructor]
        private ResourceTags()
        {
        }

        /// <summary>
        /// The URI of the resource on its minion.
        /// </summary>
        public string ResourceUri { get; set; }

        /// <summary>
        /// The tags of the properties to read; in JSON each is written as its name.
        /// </summary>
        [JsonProperty(ObjectCreationHandling = ObjectCreationHandling.Replace)]
        public List<AttributeTag> Tags { get; set; } = new List<AttributeTag>();
    }
}
