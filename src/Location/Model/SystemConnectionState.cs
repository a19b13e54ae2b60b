using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Location.Model
{
    /// <summary>
    /// Defines a enum of the possible statuses for system connection.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum SystemConnectionState
    {
        /// <summary>
        /// The system is approved.
        /// </summary>
        [EnumMember(Value = "APPROVED")] Approved,

        /// <summary>
        /// The system is disconnected
        /// </summary>
        [EnumMember(Value = "DISCONNECTED")] Disconnected,

        /// <summary>
        /// The system is connected and it update is pending
        /// </summary>
        [EnumMember(Value = "CONNECTED_UPDATE_PENDING")] ConnectedUpdatePending,

        /// <summary>
        /// The system communication service instance associated with this system is connected and
        /// it has successfully responded to system service update request.
        /// </summary>
        [EnumMember(Value = "CONNECTED_UPDATE_SUCCESSFUL")] ConnectedUpdateSuccessful,

        /// <summary>
        /// The system communication service instance associated with this system is connected and
        /// it failed to process system service update request.
        /// </summary>
        [EnumMember(Value = "CONNECTED_UPDATE_FAILED")] ConnectedUpdateFailed,

        /// <summary>
        /// The system communication service instance is not supported.
        /// </summary>
        [EnumMember(Value = "UNSUPPORTED")] Unsupported,

        /// <summary>
        /// The system was proactively enabled by a user.
        /// </summary>
        [EnumMember(Value = "ACTIVATED")] Activated
    }
}
