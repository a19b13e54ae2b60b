/*
 * Holds the active, inactive and total asset counts that GetAssetsCount produces, with each count
 * marked as a JSON property.
 */
using Newtonsoft.Json;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Asset.Model
{
    internal class AssetsCount
    {
        /// <summary>
        /// Json.NET builds instances through this constructor when deserializing, matching its
        /// parameters to the properties by name.
        /// </summary>
        [JsonConstructor]
        public AssetsCount(int active, int notActive, int total)
        {
            Active = active;
            NotActive = notActive;
            Total = total;
        }

        [JsonProperty]
        public int Active { get; private set; }

        [JsonProperty]
        public int NotActive { get; private set; }

        [JsonProperty]
        public int Total { get; private set; }
    }
}
