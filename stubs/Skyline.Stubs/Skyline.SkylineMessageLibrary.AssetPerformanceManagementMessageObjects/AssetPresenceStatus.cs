// Stand-in for this service's public data objects (NationalInstruments.Skyline.SkylineMessageLibrary.AssetPerformanceManagementMessageObjects).
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace NationalInstruments.Skyline.SkylineMessageLibrary.AssetPerformanceManagementMessageObjects
{
    /// <summary>
    /// Whether an asset is present in its system. The numbers are those of the presence the
    /// systems report, so a value can be compared with a stored presence by number. In JSON it is
    /// written as its upper-case name ("NOT_PRESENT"); the member name and the number are read too.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum AssetPresenceStatus
    {
        /// <summary>The presence is still being determined.</summary>
        [EnumMember(Value = "INITIALIZING")]
        Initializing = -2,

        /// <summary>The presence is not known.</summary>
        [EnumMember(Value = "UNKNOWN")]
        Unknown = -1,

        /// <summary>The asset is not in its system.</summary>
        [EnumMember(Value = "NOT_PRESENT")]
        NotPresent = 0,

        /// <summary>The asset is in its system.</summary>
        [EnumMember(Value = "PRESENT")]
        Present = 1
    }
}
