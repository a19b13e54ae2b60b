// Stand-in for this service's public data objects (NationalInstruments.Skyline.SkylineMessageLibrary.AssetPerformanceManagementMessageObjects).
using System.Collections.Generic;

namespace NationalInstruments.Skyline.SkylineMessageLibrary.AssetPerformanceManagementMessageObjects
{
    /// <summary>
    /// A self calibration as a system reports it.
    /// </summary>
    public class SelfCalibrationData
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
        /// When the calibration was made, as the system API writes a time stamp: four hexadecimal
        /// words separated by spaces, lowest first: the fraction of a second (units of 2^-64 s),
        /// low and high word, then the seconds since 1904-01-01 UTC, low and high word; for
        /// example "0 0 E1CA2600 0" is 2024-01-15 00:00:00 UTC.
        /// </summary>
        public string Date { get; set; }
    }
}
