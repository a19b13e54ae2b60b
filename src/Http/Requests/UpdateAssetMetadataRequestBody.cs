/*
 * Immutable body carrying keywords and key-value properties; both collections are stored as
 * passed, so the caller's own instances are the ones exposed.
 */
using System.Collections.Generic;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Http.Requests
{
    internal class UpdateAssetMetadataRequestBody
    {
        public UpdateAssetMetadataRequestBody(IEnumerable<string> keywords, IDictionary<string, string> properties)
        {
            Keywords = keywords;
            Properties = properties;
        }
        public IEnumerable<string> Keywords { get; }
        public IDictionary<string, string> Properties { get; }
    }
}
