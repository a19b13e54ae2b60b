using System;
using System.Collections.Generic;
using NationalInstruments.Skyline.SkylineMessageLibrary.AssetPerformanceManagementMessageObjects;
using NationalInstruments.Skyline.SkylineMessageLibrary.AssetPerformanceManagementMessages;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.SystemsManagement.Monitoring.Core
{
    /// <summary>
    /// Event arguments for <see cref="AssetMonitoringManager.MinionCalibrationUpdated"/> event.
    /// </summary>
    internal class MinionCalibrationUpdatedEventArgs : EventArgs
    {
        /// <summary>
        /// Creates a new instance of the <see cref="MinionCalibrationUpdatedEventArgs"/> class.
        /// </summary>
        /// <param name="minionId">The minion identifier.</param>
        /// <param name="assets">List of assets with minion id and asset serial number.</param>
        /// <param name="messageVersion">The message version.</param>
        public MinionCalibrationUpdatedEventArgs(string minionId, IEnumerable<AssetData> assets, int messageVersion)
        {
            // This public constructor lets the event args be built without a broadcast; the values
            // are stored as given, with no null checks.
            MinionId = minionId;
            Assets = assets;
            MessageVersion = messageVersion;
        }

        /// <summary>
        /// Internal constructor used when relaying a bus broadcast. It throws if the broadcast is
        /// null.
        /// </summary>
        internal MinionCalibrationUpdatedEventArgs(AssetPerformanceManagementMinionCalibrationUpdatedBroadcast broadcast)
        {
            MinionId = broadcast.MinionId;
            Assets = broadcast.Assets;
            MessageVersion = broadcast.MessageVersion;
        }

        /// <summary>
        /// Gets the minion identifier
        /// </summary>
        public string MinionId { get; private set; }

        /// <summary>
        /// Gets re-calibrated assets.
        /// </summary>
        public IEnumerable<AssetData> Assets { get; private set; }

        /// <summary>
        /// The message version when this message was published.
        /// </summary>
        public int MessageVersion { get; private set; }
    }
}
