// Stand-in for this service's public data objects (NationalInstruments.Skyline.SkylineMessageLibrary.AssetPerformanceManagementMessageObjects).
using System.Collections.Generic;

namespace NationalInstruments.Skyline.SkylineMessageLibrary.AssetPerformanceManagementMessageObjects
{
    /// <summary>
    /// The calibration data a system reports for one of its assets: the asset's identification,
    /// its temperatures and its latest self and external calibration.
    /// </summary>
    public class AssetData
    {
        /// <summary>
        /// The asset's model number.
        /// </summary>
        public int ModelNumber { get; set; }

        /// <summary>
        /// The asset's vendor number.
        /// </summary>
        public int VendorNumber { get; set; }

        /// <summary>
        /// The asset's serial number.
        /// </summary>
        public string SerialNumber { get; set; }

        /// <summary>
        /// The bus the asset is connected through. Only messages of version 1 and later carry it;
        /// for version 0 the service finds the asset without it.
        /// </summary>
        public BusType BusType { get; set; }

        /// <summary>
        /// The temperatures the asset reads now.
        /// </summary>
        public List<TemperatureData> TemperatureInfo { get; set; } = new List<TemperatureData>();

        /// <summary>
        /// Whether the asset can calibrate itself; when false
        /// <see cref="SelfCalibrationEntry"/> is not read.
        /// </summary>
        public bool SupportsSelfCalibration { get; set; }

        /// <summary>
        /// The asset's latest self calibration.
        /// </summary>
        public SelfCalibrationData SelfCalibrationEntry { get; set; }

        /// <summary>
        /// Whether the asset can be calibrated externally; when false
        /// <see cref="ExternalCalibrationEntry"/> is not read.
        /// </summary>
        public bool SupportsExternalCalibration { get; set; }

        /// <summary>
        /// The asset's latest external calibration.
        /// </summary>
        public ExternalCalibrationData ExternalCalibrationEntry { get; set; }
    }
}
