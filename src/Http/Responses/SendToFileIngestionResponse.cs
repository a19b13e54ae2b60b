using Newtonsoft.Json;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Http.Responses
{
    /// <summary>
    /// Send to File Ingestion Http Response model
    /// </summary>
    internal class SendToFileIngestionResponse
    {
        /// <summary>
        /// Returns the identifier the file ingestion service assigned to the uploaded file.
        /// </summary>
        [JsonConstructor]
        public SendToFileIngestionResponse(string fileId)
        {
            FileId = fileId;
        }
        /// <summary>
        /// File id
        /// </summary>
        [JsonProperty]
        public string FileId { get; private set; }
    }
}
