// Stand-in for this service's public data objects (NationalInstruments.Skyline.SkylineMessageLibrary.AssetPerformanceManagementMessageObjects).
using System.Collections.Generic;

namespace NationalInstruments.Skyline.SkylineMessageLibrary.AssetPerformanceManagementMessageObjects
{
    /// <summary>
    /// An external calibration as a system reports it. Dates are written as in
    /// <see cref="SelfCalibrationData.Date"/>.
    /// </summary>
    public class ExternalCalibrationData
    {
        /// <summary>
        /// The temperatures read when the calibration was made.
        /// </summary>
        public List<TemperatureData> TemperatureInfo { get; set; } = new List<TemperatureData>();

        /// <summary>
        /// Whether the calibration was a limited one.
        /// </summary>
        public bool IsLimited { get; set; }

        /// <summary>
        /// When the calibration was made, as a system API time stamp.
        /// </summary>
        public string Date { get; set; }

        /// <summary>
        /// When the next external calibration is recommended, as a system API time stamp.
        /// </summary>
        public string NextRecommendedDate { get; set; }

        /// <summary>
        /// The recommended interval between external calibrations, in months.
        /// </summary>
        public int RecommendedInterval { get; set; }

        /// <summary>
        /// The comments stored with the calibration.
        /// </summary>
        public string Comments { get; set; }

        /// <summary>
        /// The checksum of the calibration data stored in the asset.
        /// </summary>
        public string Checksum { get; set; }

        /// <summary>
        /// Whether the asset supports limited external calibrations.
        /// </summary>
        public bool SupportsLimited { get; set; }

        /// <summary>
        /// Whether calibration data can be written to the asset.
        /// </summary>
        public bool SupportsWrite { get; set; }
    }
}
