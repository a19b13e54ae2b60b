using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;


namespace NationalInstruments.Skyline.AssetPerformanceManagement.Location.Model
{
    /// <summary>
    /// Defines the values possible for an asset presence value.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum AssetPresenceStatus
    {
        /// <summary>
        /// Indicates that the asset presence is initializing.
        /// </summary>
        [EnumMember(Value = "INITIALIZING")] Initializing = -2,

        /// <summary>
        /// Indicates that the asset presence Unknown.
        /// </summary>
        [EnumMember(Value = "UNKNOWN")] Unknown = -1,
        
        /// <summary>
        /// Indicates that the asset presence is not present.
        /// </summary>
        [EnumMember(Value = "NOT_PRESENT")] NotPresent = 0,

        /// <summary>
        /// Indicates that the asset presence is present.
        /// </summary>
        [EnumMember(Value = "PRESENT")] Present = 1
    }
}
