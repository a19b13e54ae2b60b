// Stand-in for the systems management client's connection states (NationalInstruments.SystemsManagement).
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace NationalInstruments.SystemsManagement
{
    /// <summary>
    /// How a system (minion) is connected to the systems management service. In JSON it is written
    /// as its name; a number is read as well. The values of the states that the service's public
    /// SystemConnectionState also knows line up with it (Disconnected is DISCONNECTED, and the three
    /// connected states are CONNECTED_UPDATE_PENDING, _SUCCESSFUL and _FAILED), because the service
    /// casts one to the other.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum ConnectionState
    {
        /// <summary>
        /// The system is not connected.
        /// </summary>
        Disconnected = 1,

        /// <summary>
        /// The system is connecting.
        /// </summary>
        Connecting = 2,

        /// <summary>
        /// The system is connected.
        /// </summary>
        Connected = 3,

        /// <summary>
        /// The system is disconnecting.
        /// </summary>
        Disconnecting = 4,

        /// <summary>
        /// The system is connected and running a job that refreshes its resources' properties.
        /// </summary>
        RefreshJobRunning = 7,

        /// <summary>
        /// The system is connected, but not every function of the service reaches it.
        /// </summary>
        LimitedConnection = 8,

        /// <summary>
        /// The system is connected through a secondary route rather than its primary one.
        /// </summary>
        SecondaryConnection = 9
    }
}
