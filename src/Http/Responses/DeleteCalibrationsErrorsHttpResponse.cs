using Newtonsoft.Json;
using System.Collections.Generic;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Http.Responses
{
    /// <summary>
    /// Response for delete calibrations when there are errors in the request
    /// </summary>
    public class DeleteCalibrationsErrorsHttpResponse
    {
        /// <summary>
        /// Errors are stored as given; a null list serializes as null.
        /// </summary>
        [JsonConstructor]
        public DeleteCalibrationsErrorsHttpResponse(IEnumerable<string> errors)
        {
            Errors = errors;
        }

        [JsonProperty] public IEnumerable<string> Errors { get; }
    }
}
