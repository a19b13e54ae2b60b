// Stand-in for this service's public data objects (NationalInstruments.Skyline.SkylineMessageLibrary.AssetPerformanceManagementMessageObjects).
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace NationalInstruments.Skyline.SkylineMessageLibrary.AssetPerformanceManagementMessageObjects
{
    /// <summary>
    /// The connection state of the system an asset is in. In JSON it is written as its upper-case
    /// name ("CONNECTED_UPDATE_SUCCESSFUL"); the member name and the number are read too.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum SystemConnectionState
    {
        /// <summary>The system was approved but has not connected yet.</summary>
        [EnumMember(Value = "APPROVED")]
        Approved,

        /// <summary>The system is not connected.</summary>
        [EnumMember(Value = "DISCONNECTED")]
        Disconnected,

        /// <summary>The system is connected and an update of its data is pending.</summary>
        [EnumMember(Value = "CONNECTED_UPDATE_PENDING")]
        ConnectedUpdatePending,

        /// <summary>The system is connected and its data is up to date.</summary>
        [EnumMember(Value = "CONNECTED_UPDATE_SUCCESSFUL")]
        ConnectedUpdateSuccessful,

        /// <summary>The system is connected but the update of its data failed.</summary>
        [EnumMember(Value = "CONNECTED_UPDATE_FAILED")]
        ConnectedUpdateFailed,

        /// <summary>The system is of a kind that is not supported.</summary>
        [EnumMember(Value = "UNSUPPORTED")]
        Unsupported,

        /// <summary>The system is activated.</summary>
        [EnumMember(Value = "ACTIVATED")]
        Activated
    }
}
