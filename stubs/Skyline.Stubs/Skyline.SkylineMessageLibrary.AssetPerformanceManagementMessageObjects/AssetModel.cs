// Stand-in for this service's public data objects (NationalInstruments.Skyline.SkylineMessageLibrary.AssetPerformanceManagementMessageObjects).
using System;
using System.Collections.Generic;

namespace NationalInstruments.Skyline.SkylineMessageLibrary.AssetPerformanceManagementMessageObjects
{
    /// <summary>
    /// An asset as this service tells other services about it: its identification, location,
    /// calibration and metadata. The service fills it from its own asset model, member by member
    /// of the same name.
    /// </summary>
    public class AssetModel
    {
        /// <summary>
        /// The asset's id.
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// The asset's serial number.
        /// </summary>
        public string SerialNumber { get; set; }

        /// <summary>
        /// The asset's model name.
        /// </summary>
        public string ModelName { get; set; }

        /// <summary>
        /// The asset's model number.
        /// </summary>
        public uint ModelNumber { get; set; }

        /// <summary>
        /// The asset's vendor name.
        /// </summary>
        public string VendorName { get; set; }

        /// <summary>
        /// The asset's vendor number.
        /// </summary>
        public uint VendorNumber { get; set; }

        /// <summary>
        /// The asset's name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// The asset's firmware version.
        /// </summary>
        public string FirmwareVersion { get; set; }

        /// <summary>
        /// The asset's hardware version.
        /// </summary>
        public string HardwareVersion { get; set; }

        /// <summary>
        /// The bus the asset is connected through.
        /// </summary>
        public BusType BusType { get; set; }

        /// <summary>
        /// The asset's VISA resource name.
        /// </summary>
        public string VisaResourceName { get; set; }

        /// <summary>
        /// Where the asset is.
        /// </summary>
        public AssetLocation Location { get; set; }

        /// <summary>
        /// The temperatures the asset reported last.
        /// </summary>
        public List<TemperatureSensor> TemperatureSensors { get; set; } = new List<TemperatureSensor>();

        /// <summary>
        /// Whether the asset can calibrate itself.
        /// </summary>
        public bool SupportsSelfCalibration { get; set; }

        /// <summary>
        /// Whether the asset can be calibrated externally.
        /// </summary>
        public bool SupportsExternalCalibration { get; set; }

        /// <summary>
        /// The asset's latest self calibration; null when there is none.
        /// </summary>
        public SelfCalibrationModel SelfCalibration { get; set; }

        /// <summary>
        /// The asset's latest external calibration; null when there is none.
        /// </summary>
        public ExternalCalibrationModel ExternalCalibration { get; set; }

        /// <summary>
        /// How the asset stands against its next recommended external calibration.
        /// </summary>
        public CalibrationStatus CalibrationStatus { get; set; }

        /// <summary>
        /// When the asset's record was last changed, in UTC.
        /// </summary>
        public DateTime LastUpdatedTimestamp { get; set; }

        /// <summary>
        /// Whether the asset was made by NI.
        /// </summary>
        public bool IsNIAsset { get; set; }

        /// <summary>
        /// The asset's keywords.
        /// </summary>
        public List<string> Keywords { get; set; } = new List<string>();

        /// <summary>
        /// The asset's properties by name.
        /// </summary>
        public Dictionary<string, string> Properties { get; set; } = new Dictionary<string, string>();
    }
}
