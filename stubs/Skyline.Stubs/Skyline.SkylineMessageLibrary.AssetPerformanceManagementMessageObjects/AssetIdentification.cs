// Stand-in for this service's public data objects (NationalInstruments.Skyline.SkylineMessageLibrary.AssetPerformanceManagementMessageObjects).
namespace NationalInstruments.Skyline.SkylineMessageLibrary.AssetPerformanceManagementMessageObjects
{
    /// <summary>
    /// What identifies an asset a system reports: model, vendor, serial number and bus.
    /// </summary>
    public class AssetIdentification
    {
        /// <summary>
        /// The asset's model number.
        /// </summary>
        public int ModelNumber { get; set; }

        /// <summary>
        /// The asset's model name.
        /// </summary>
        public string ModelName { get; set; }

        /// <summary>
        /// The asset's serial number.
        /// </summary>
        public string SerialNumber { get; set; }

        /// <summary>
        /// The asset's vendor number.
        /// </summary>
        public int VendorNumber { get; set; }

        /// <summary>
        /// The asset's vendor name.
        /// </summary>
        public string VendorName { get; set; }

        /// <summary>
        /// The bus the asset is connected through, by the name of the system API's bus type, for
        /// example "PciPxi"; the case does not matter.
        /// </summary>
        public string BusType { get; set; }
    }
}
