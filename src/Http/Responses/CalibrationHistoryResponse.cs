/*
 * Json.NET response wrapper for calibration history entries; the getter-only property is filled
 * solely through the JsonConstructor, so the sequence cannot be replaced after construction.
 */
using NationalInstruments.Skyline.AssetPerformanceManagement.Calibration.Model;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Http.Responses
{

    internal class CalibrationHistoryResponse
    {
        [JsonConstructor]
        public CalibrationHistoryResponse(IEnumerable<CalibrationHistoryModel> calibrationHistory)
        {
            CalibrationHistory = calibrationHistory;
        }

        [JsonProperty]
        public IEnumerable<CalibrationHistoryModel> CalibrationHistory { get; }
    }
}
