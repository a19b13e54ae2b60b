using System;
using System.Collections.Generic;
using NationalInstruments.Skyline.SkylineMessageLibrary.AssetPerformanceManagementMessageObjects;
using NationalInstruments.Skyline.SkylineMessageLibrary.AssetPerformanceManagementMessages;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.SystemsManagement.Monitoring.Core
{
    /// <summary>
    /// Event arguments for <see cref="AssetMonitoringManager.MinionAssetsUpdated"/> event.
    /// </summary>
    internal class MinionAssetsUpdatedEventArgs : EventArgs
    {
        /// <summary>
        /// Creates a new instance of the <see cref="MinionAssetsUpdatedEventArgs" /> class.
        /// </summary>
        /// <param name="broadcast">The message.</param>
        internal MinionAssetsUpdatedEventArgs(AssetPerformanceManagementMinionAssetsUpdatedBroadcast broadcast)
        {
            // Assets is kept by reference from the broadcast and may be null if the message
            // carries none.
            MinionId = broadcast.MinionId;
            Assets = broadcast.Assets;
            // Passed through unchanged so handlers can act on the format version of the message.
            MessageVersion = broadcast.MessageVersion;
        }

        /// <summary>
        /// Gets the minion identifier
        /// </summary>
        public string MinionId { get; }

        /// <summary>
        /// Gets re-calibrated assets.
        /// </summary>
        public IEnumerable<AssetUpdateProperties> Assets { get; }

        /// <summary>
        /// The message version when this message was published.
        /// </summary>
        public int MessageVersion { get; }
    }
}
