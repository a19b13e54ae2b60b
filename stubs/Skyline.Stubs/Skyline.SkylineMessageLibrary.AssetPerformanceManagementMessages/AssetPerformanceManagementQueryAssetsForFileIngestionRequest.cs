// Stand-in for this service's public message types (NationalInstruments.Skyline.SkylineMessageLibrary.AssetPerformanceManagementMessages).
using System.Collections.Generic;
using NationalInstruments.Skyline.MessageBus;
using NationalInstruments.Skyline.SkylineMessageLibrary.AssetPerformanceManagementMessageObjects;

namespace NationalInstruments.Skyline.SkylineMessageLibrary.AssetPerformanceManagementMessages
{
    /// <summary>
    /// Asks the service to write a report (CSV) of assets and send it to the file ingestion
    /// service: the assets with the given ids, or else those that meet the filter, one page of
    /// them. It is answered with an
    /// <see cref="AssetPerformanceManagementQueryAssetsForFileIngestionResponse"/> carrying the
    /// file's id.
    /// </summary>
    public class AssetPerformanceManagementQueryAssetsForFileIngestionRequest : RequestMessage
    {
        /// <summary>
        /// Creates a request for a report of all assets; set the properties to narrow it.
        /// </summary>
        public AssetPerformanceManagementQueryAssetsForFileIngestionRequest()
        {
        }

        /// <summary>
        /// The ids of the assets wanted. When it holds any id, the filter and the paging are not
        /// used.
        /// </summary>
        public List<string> Ids { get; set; }

        /// <summary>
        /// The conditions the assets must meet; null for all assets.
        /// </summary>
        public QueryAssetsFilter Filter { get; set; }

        /// <summary>
        /// How many assets to leave out at the start; null for none.
        /// </summary>
        public int? Skip { get; set; }

        /// <summary>
        /// How many assets to report at most; null for all.
        /// </summary>
        public int? Take { get; set; }

        /// <summary>
        /// The name of the asset field to order by; null for the service's order.
        /// </summary>
        public string OrderBy { get; set; }

        /// <summary>
        /// Whether to order descending; null for ascending.
        /// </summary>
        public bool? OrderByDescending { get; set; }
    }
}
