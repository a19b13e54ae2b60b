// Stand-in for this service's public data objects (NationalInstruments.Skyline.SkylineMessageLibrary.AssetPerformanceManagementMessageObjects).
using System;
using System.Collections.Generic;

namespace NationalInstruments.Skyline.SkylineMessageLibrary.AssetPerformanceManagementMessageObjects
{
    /// <summary>
    /// The latest self calibration of an asset.
    /// </summary>
    public class SelfCalibrationModel
    {
        /// <summary>
        /// The temperatures read when the calibration was made.
        /// </summary>
        public List<TemperatureSensor> TemperatureSensors { get; set; } = new List<TemperatureSensor>();

        /// <summary>
        /// Whether the calibration was a limited one.
        /// </summary>
        public bool IsLimited { get; set; }

        /// <summary>
        /// When the calibration was made, in UTC.
        /// </summary>
        public DateTime Date { get; set; }
    }
}
