// Stand-in for this service's public data objects (NationalInstruments.Skyline.SkylineMessageLibrary.AssetPerformanceManagementMessageObjects).
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace NationalInstruments.Skyline.SkylineMessageLibrary.AssetPerformanceManagementMessageObjects
{
    /// <summary>
    /// How a calibration entry came to be recorded. In JSON it is written as its upper-case name
    /// ("MANUAL"); the member name and the number are read too.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum CalibrationMode
    {
        /// <summary>Reported by the system the asset is in.</summary>
        [EnumMember(Value = "AUTOMATIC")]
        Automatic,

        /// <summary>Entered by a person.</summary>
        [EnumMember(Value = "MANUAL")]
        Manual
    }
}
