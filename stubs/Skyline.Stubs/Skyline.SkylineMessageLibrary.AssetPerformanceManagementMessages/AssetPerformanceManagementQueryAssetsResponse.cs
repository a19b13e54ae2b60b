// Stand-in for this service's public message types (NationalInstruments.Skyline.SkylineMessageLibrary.AssetPerformanceManagementMessages).
using System.Collections.Generic;
using System.Linq;
using NationalInstruments.Skyline.MessageBus;
using NationalInstruments.Skyline.SkylineMessageLibrary.AssetPerformanceManagementMessageObjects;
using Newtonsoft.Json;

namespace NationalInstruments.Skyline.SkylineMessageLibrary.AssetPerformanceManagementMessages
{
    /// <summary>
    /// The answer to an <see cref="AssetPerformanceManagementQueryAssetsRequest"/>: the assets
    /// found, or the error that stopped the query.
    /// </summary>
    public class AssetPerformanceManagementQueryAssetsResponse : ResponseMessage
    {
        [JsonConstructor]
        private AssetPerformanceManagementQueryAssetsResponse()
        {
        }

        /// <summary>
        /// Answers a request with the assets found.
        /// </summary>
        /// <param name="request">The request answered.</param>
        /// <param name="assets">The assets found.</param>
        /// <param name="totalCount">The number of assets the answer counts.</param>
        public AssetPerformanceManagementQueryAssetsResponse(
            AssetPerformanceManagementQueryAssetsRequest request, IEnumerable<AssetModel> assets, int totalCount)
            : base(request)
        {
            Assets = assets?.ToList() ?? new List<AssetModel>();
            TotalCount = totalCount;
        }

        /// <summary>
        /// Answers a request with the error that stopped the query.
        /// </summary>
        /// <param name="request">The request answered.</param>
        /// <param name="error">The error.</param>
        public AssetPerformanceManagementQueryAssetsResponse(AssetPerformanceManagementQueryAssetsRequest request, Error error)
            : base(request, error)
        {
        }

        /// <summary>
        /// The assets found; empty when the query failed.
        /// </summary>
        [JsonProperty]
        public List<AssetModel> Assets { get; private set; } = new List<AssetModel>();

        /// <summary>
        /// The number of assets the answer counts. This service sends the number of assets in
        /// <see cref="Assets"/>, not the number that meet the filter across all pages.
        /// </summary>
        [JsonProperty]
        public int TotalCount { get; private set; }
    }
}
