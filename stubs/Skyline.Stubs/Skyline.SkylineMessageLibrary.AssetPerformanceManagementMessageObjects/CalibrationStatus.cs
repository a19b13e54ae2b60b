// Stand-in for this service's public data objects (NationalInstruments.Skyline.SkylineMessageLibrary.AssetPerformanceManagementMessageObjects).
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace NationalInstruments.Skyline.SkylineMessageLibrary.AssetPerformanceManagementMessageObjects
{
    /// <summary>
    /// How an asset stands against its next recommended external calibration. In JSON it is
    /// written as its upper-case name ("PAST_RECOMMENDED_DUE_DATE"); the member name and the
    /// number are read too.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum CalibrationStatus
    {
        /// <summary>The calibration is in date.</summary>
        [EnumMember(Value = "OK")]
        CalibrationOk,

        /// <summary>The recommended due date is within the policy's window.</summary>
        [EnumMember(Value = "APPROACHING_RECOMMENDED_DUE_DATE")]
        ApproachingCalibrationDueDate,

        /// <summary>The recommended due date has passed.</summary>
        [EnumMember(Value = "PAST_RECOMMENDED_DUE_DATE")]
        PastCalibrationDueDate
    }
}
