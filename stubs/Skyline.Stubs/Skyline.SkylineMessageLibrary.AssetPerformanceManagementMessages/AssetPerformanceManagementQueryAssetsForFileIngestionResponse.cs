// Stand-in for this service's public message types (NationalInstruments.Skyline.SkylineMessageLibrary.AssetPerformanceManagementMessages).
using NationalInstruments.Skyline.MessageBus;
using Newtonsoft.Json;

namespace NationalInstruments.Skyline.SkylineMessageLibrary.AssetPerformanceManagementMessages
{
    /// <summary>
    /// The answer to an <see cref="AssetPerformanceManagementQueryAssetsForFileIngestionRequest"/>:
    /// the id the file ingestion service gave the report, or the error that stopped it.
    /// </summary>
    public class AssetPerformanceManagementQueryAssetsForFileIngestionResponse : ResponseMessage
    {
        [JsonConstructor]
        private AssetPerformanceManagementQueryAssetsForFileIngestionResponse()
        {
        }

        /// <summary>
        /// Answers a request with the id of the report file.
        /// </summary>
        /// <param name="request">The request answered.</param>
        /// <param name="fileId">The id the file ingestion service gave the report.</param>
        public AssetPerformanceManagementQueryAssetsForFileIngestionResponse(
            AssetPerformanceManagementQueryAssetsForFileIngestionRequest request, string fileId)
            : base(request)
        {
            FileId = fileId;
        }

        /// <summary>
        /// Answers a request with the error that stopped the report.
        /// </summary>
        /// <param name="request">The request answered.</param>
        /// <param name="error">The error.</param>
        public AssetPerformanceManagementQueryAssetsForFileIngestionResponse(
            AssetPerformanceManagementQueryAssetsForFileIngestionRequest request, Error error)
            : base(request, error)
        {
        }

        /// <summary>
        /// The id the file ingestion service gave the report; null when it failed.
        /// </summary>
        [JsonProperty]
        public string FileId { get; private set; }
    }
}
