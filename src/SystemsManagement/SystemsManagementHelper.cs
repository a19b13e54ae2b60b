using NationalInstruments.Skyline.AssetPerformanceManagement.Repository.Asset.Model;
using NationalInstruments.Skyline.AssetPerformanceManagement.Repository.Location.Model;
using NationalInstruments.SystemApi;
using NationalInstruments.SystemsManagement;
using NationalInstruments.SystemsManagement.Core;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.SystemsManagement
{
    /// <summary>
    /// Static class that contains all the helper methods for the systems management and minions.
    /// </summary>
    internal static class SystemsManagementHelper
    {
        /// <summary>
        /// Determines whether the system passed in is connected.
        /// </summary>
        /// <param name="connectionState">The connection state of the systems.</param>
        /// <returns>
        /// The result of the system being connected.
        /// </returns>
        public static bool IsSystemConnected(ConnectionState connectionState)
        {
            // Connecting and Disconnecting count as connected, so only the other states are
            // treated as unreachable.
            return connectionState.Equals(ConnectionState.Connecting) || connectionState.Equals(ConnectionState.Connected) ||
                   connectionState.Equals(ConnectionState.Disconnecting);
        }

        public static bool IsAssetPresent(IsPresentStatus assetPresence)
        {
            return assetPresence == IsPresentStatus.Present;
        }

        public static bool IsAssetActive(AssetEntry assetEntry)
        {
            return IsLocationActive(assetEntry.Location);
        }

        public static bool IsLocationActive(LocationHistoryEntry location)
        {
            // A location is active only when the asset is present and its system is in one of the
            // states that count as connected.
            return IsAssetPresent(location.AssetState.AssetPresence) && IsSystemConnected(location.AssetState.SystemConnection);
        }
    }
}
