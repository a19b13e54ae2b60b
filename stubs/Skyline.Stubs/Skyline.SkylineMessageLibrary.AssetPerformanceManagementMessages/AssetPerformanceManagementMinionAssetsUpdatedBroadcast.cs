// Stand-in for this service's public message types (NationalInstruments.Skyline.SkylineMessageLibrary.AssetPerformanceManagementMessages).
using System.Collections.Generic;
using NationalInstruments.Skyline.MessageBus;
using NationalInstruments.Skyline.SkylineMessageLibrary.AssetPerformanceManagementMessageObjects;

namespace NationalInstruments.Skyline.SkylineMessageLibrary.AssetPerformanceManagementMessages
{
    /// <summary>
    /// Tells the service which assets a system (minion) has now, with their properties. Assets
    /// of the system that the service knows but the broadcast leaves out count as no longer
    /// present.
    /// </summary>
    public class AssetPerformanceManagementMinionAssetsUpdatedBroadcast : BroadcastMessage
    {
        /// <summary>
        /// Creates an empty broadcast; set the properties.
        /// </summary>
        public AssetPerformanceManagementMinionAssetsUpdatedBroadcast()
        {
        }

        /// <summary>
        /// Creates the broadcast.
        /// </summary>
        /// <param name="minionId">The id of the system.</param>
        /// <param name="assets">The system's assets and their properties.</param>
        /// <param name="messageVersion">The version of the message's format.</param>
        public AssetPerformanceManagementMinionAssetsUpdatedBroadcast(string minionId, List<AssetUpdateProperties> assets, int messageVersion)
        {
            MinionId = minionId;
            Assets = assets ?? new List<AssetUpdateProperties>();
            MessageVersion = messageVersion;
        }

        /// <summary>
        /// The id of the system.
        /// </summary>
        public string MinionId { get; set; }

        /// <summary>
        /// The system's assets and their properties.
        /// </summary>
        public List<AssetUpdateProperties> Assets { get; set; } = new List<AssetUpdateProperties>();

        /// <summary>
        /// The version of the message's format.
        /// </summary>
        public int MessageVersion { get; set; }
    }
}
