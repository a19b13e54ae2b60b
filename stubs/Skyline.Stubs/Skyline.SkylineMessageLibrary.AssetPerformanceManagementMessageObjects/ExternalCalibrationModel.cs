// Stand-in for this service's public data objects (NationalInstruments.Skyline.SkylineMessageLibrary.AssetPerformanceManagementMessageObjects).
using System;
using System.Collections.Generic;

namespace NationalInstruments.Skyline.SkylineMessageLibrary.AssetPerformanceManagementMessageObjects
{
    /// <summary>
    /// The latest external calibration of an asset, with when the next one is recommended.
    /// </summary>
    public class ExternalCalibrationModel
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

        /// <summary>
        /// The recommended interval between external calibrations, in months.
        /// </summary>
        public int RecommendedInterval { get; set; }

        /// <summary>
        /// When the next external calibration is recommended, in UTC.
        /// </summary>
        public DateTime NextRecommendedDate { get; set; }

        /// <summary>
        /// The comments recorded with the calibration.
        /// </summary>
        public string Comments { get; set; }

        /// <summary>
        /// Whether the entry was reported by the system or entered by a person.
        /// </summary>
        public CalibrationMode EntryType { get; set; }

        /// <summary>
        /// The user who recorded the calibration; null when none was recorded.
        /// </summary>
        public CalibrationOperator CalibrationOperator { get; set; }
    }
}
