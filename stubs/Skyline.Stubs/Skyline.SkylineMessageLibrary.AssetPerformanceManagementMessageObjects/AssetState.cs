// Stand-in for this service's public data objects (NationalInstruments.Skyline.SkylineMessageLibrary.AssetPerformanceManagementMessageObjects).
namespace NationalInstruments.Skyline.SkylineMessageLibrary.AssetPerformanceManagementMessageObjects
{
    /// <summary>
    /// The state of an asset at its location: how its system is connected and whether the asset
    /// is present in it.
    /// </summary>
    public class AssetState
    {
        /// <summary>
        /// The connection state of the asset's system.
        /// </summary>
        public SystemConnectionState SystemConnection { get; set; }

        /// <summary>
        /// Whether the asset is present in its system.
        /// </summary>
        public AssetPresenceStatus AssetPresence { get; set; }
    }
}
