// Stand-in for this service's public message types (NationalInstruments.Skyline.SkylineMessageLibrary.AssetPerformanceManagementMessages).
using System.Collections.Generic;
using NationalInstruments.Skyline.MessageBus;
using NationalInstruments.Skyline.SkylineMessageLibrary.AssetPerformanceManagementMessageObjects;

namespace NationalInstruments.Skyline.SkylineMessageLibrary.AssetPerformanceManagementMessages
{
    /// <summary>
    /// Tells the service that a system (minion) has new calibration data for some of its assets.
    /// </summary>
    public class AssetPerformanceManagementMinionCalibrationUpdatedBroadcast : BroadcastMessage
    {
        /// <summary>
        /// Creates an empty broadcast; set the properties.
        /// </summary>
        public AssetPerformanceManagementMinionCalibrationUpdatedBroadcast()
        {
        }

        /// <summary>
        /// Creates the broadcast.
        /// </summary>
        /// <param name="minionId">The id of the system.</param>
        /// <param name="assets">The assets and their calibration data.</param>
        /// <param name="messageVersion">The version of the message's format.</param>
        public AssetPerformanceManagementMinionCalibrationUpdatedBroadcast(string minionId, List<AssetData> assets, int messageVersion)
        {
            MinionId = minionId;
            Assets = assets ?? new List<AssetData>();
            MessageVersion = messageVersion;
        }

        /// <summary>
        /// The id of the system.
        /// </summary>
        public string MinionId { get; set; }

        /// <summary>
        /// The assets and their calibration data.
        /// </summary>
        public List<AssetData> Assets { get; set; } = new List<AssetData>();

        /// <summary>
        /// The version of the message's format: 0 when the assets carry no bus type, 1 or more
        /// when <see cref="AssetData.BusType"/> is filled in.
        /// </summary>
        public int MessageVersion { get; set; }
    }
}
