// Stand-in for this service's public data objects (NationalInstruments.Skyline.SkylineMessageLibrary.AssetPerformanceManagementMessageObjects).
using System.Collections.Generic;

namespace NationalInstruments.Skyline.SkylineMessageLibrary.AssetPerformanceManagementMessageObjects
{
    /// <summary>
    /// One asset as a system reports it: its identification and its properties.
    /// </summary>
    public class AssetUpdateProperties
    {
        /// <summary>
        /// What identifies the asset.
        /// </summary>
        public AssetIdentification AssetIdentification { get; set; }

        /// <summary>
        /// The asset's properties; keys the service does not know are logged and left out.
        /// </summary>
        public List<Property> Properties { get; set; } = new List<Property>();
    }
}
