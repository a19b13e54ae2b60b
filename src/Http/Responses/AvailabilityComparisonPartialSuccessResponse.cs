/*
 * Response that can carry availability results, an HTTP error, or both. Null members are left out
 * of the JSON, so a body with results and no error serializes only "availabilityComparisons", and
 * one with just an error serializes only "error".
 */
using NationalInstruments.Skyline.AssetPerformanceManagement.Availability.Model;
using Newtonsoft.Json;
using System.Collections.Generic;
using WebServer = NationalInstruments.Skyline.SkylineUtilities.WebServices;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Http.Responses
{
    internal class AvailabilityComparisonPartialSuccessResponse
    {
        public AvailabilityComparisonPartialSuccessResponse(
            IEnumerable<AssetWithAvailabilityDataModel> responseData, 
            WebServer.HttpError error)
        {
            Response = responseData;
            Error = error;
        }

        [JsonProperty("availabilityComparisons", NullValueHandling = NullValueHandling.Ignore)]
        public IEnumerable<AssetWithAvailabilityDataModel> Response { get; private set; }

        [JsonProperty("error", NullValueHandling = NullValueHandling.Ignore)]
        public WebServer.HttpError Error { get; private set; }
    }
}
