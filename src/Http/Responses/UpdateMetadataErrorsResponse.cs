using Newtonsoft.Json;
using WebServer = NationalInstruments.Skyline.SkylineUtilities.WebServices;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Http.Responses
{
    /// <summary>
    /// Response for update calibrations metadata when there are errors in the request
    /// </summary>
    public class UpdateMetadataErrorsResponse
    {
        /// <summary>
        /// Wraps a single error; the constructor is also used when deserializing.
        /// </summary>
        [JsonConstructor]
        public UpdateMetadataErrorsResponse(WebServer.HttpError error)
        {
            Error = error;
        }

        [JsonProperty] public WebServer.HttpError Error { get; }
    }
}
