// Stand-in for this service's public data objects (NationalInstruments.Skyline.SkylineMessageLibrary.AssetPerformanceManagementMessageObjects).
namespace NationalInstruments.Skyline.SkylineMessageLibrary.AssetPerformanceManagementMessageObjects
{
    /// <summary>
    /// Where an asset is: its system (minion), its place in that system and its state there.
    /// </summary>
    public class AssetLocation
    {
        /// <summary>
        /// The id of the system (minion) the asset is in.
        /// </summary>
        public string MinionId { get; set; }

        /// <summary>
        /// The asset's parent, for example the chassis it sits in.
        /// </summary>
        public string Parent { get; set; }

        /// <summary>
        /// The resource URI of the asset in its system.
        /// </summary>
        public string ResourceUri { get; set; }

        /// <summary>
        /// The slot the asset is in; -1 when it is not known.
        /// </summary>
        public int SlotNumber { get; set; }

        /// <summary>
        /// The name of the system the asset is in.
        /// </summary>
        public string SystemName { get; set; }

        /// <summary>
        /// The connection state of the system and the asset's presence.
        /// </summary>
        public AssetState State { get; set; }
    }
}
