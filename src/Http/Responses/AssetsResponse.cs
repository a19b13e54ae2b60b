/*
 * Json.NET response wrapper for a sequence of AssetModel; the JsonConstructor attribute lets
 * deserialization fill Assets through the constructor while the private setter keeps it read-only
 * elsewhere.
 */
using NationalInstruments.Skyline.AssetPerformanceManagement.Asset.Model;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Http.Responses
{
    internal class AssetsResponse
    {
        [JsonConstructor]
        public AssetsResponse(IEnumerable<AssetModel> assets)
        {
            Assets = assets;
        }

        [JsonProperty]
        public IEnumerable<AssetModel> Assets { get; private set; }
    }
}
