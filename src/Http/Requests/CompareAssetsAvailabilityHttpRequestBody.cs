/*
 * Request body holding asset ids and a start and end date, filled by Json.NET through the
 * constructor marked with JsonConstructor.
 */
using NationalInstruments.Skyline.AssetPerformanceManagement.Core;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Http.Requests
{
    internal class CompareAssetsAvailabilityHttpRequestBody
    {
        private DateTime _startDate;
        private DateTime _endDate;

        [JsonConstructor]
        public CompareAssetsAvailabilityHttpRequestBody(
            IEnumerable<string> assetIds,
            DateTime startDate,
            DateTime endDate)
        {
            // AssetIds is kept exactly as given, with no conversion or null check.
            AssetIds = assetIds;
            StartDate = startDate;
            EndDate = endDate;
        }

        [JsonProperty]
        public IEnumerable<string> AssetIds { get; }

        [JsonProperty]
        public DateTime StartDate
        {
            get
            {
                return _startDate;
            }

            private set
            {
                // Both dates pass through ConvertToLocalTime on every assignment, including the
                // one the JSON constructor makes, so the getters return the converted value rather
                // than the value as parsed.
                _startDate = value.ConvertToLocalTime();
            }
        }

        [JsonProperty]
        public DateTime EndDate
        {
            get
            {
                return _endDate;
            }

            private set
            {
                _endDate = value.ConvertToLocalTime();
            }
        }
    }
}
