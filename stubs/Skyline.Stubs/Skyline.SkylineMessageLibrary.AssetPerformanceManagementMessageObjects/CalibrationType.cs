// Stand-in for this service's public data objects (NationalInstruments.Skyline.SkylineMessageLibrary.AssetPerformanceManagementMessageObjects).
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace NationalInstruments.Skyline.SkylineMessageLibrary.AssetPerformanceManagementMessageObjects
{
    /// <summary>
    /// The kind of a calibration. The service's own calibration type names this enum as its public
    /// counterpart; the members match it by name and order. In JSON it is written as its
    /// upper-case name ("SELF_CALIBRATION"); the member name and the number are read too.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum CalibrationType
    {
        /// <summary>A self (internal) calibration.</summary>
        [EnumMember(Value = "SELF_CALIBRATION")]
        SelfCalibration,

        /// <summary>An external calibration.</summary>
        [EnumMember(Value = "EXTERNAL_CALIBRATION")]
        ExternalCalibration
    }
}
