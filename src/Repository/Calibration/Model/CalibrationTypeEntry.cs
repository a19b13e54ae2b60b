using NationalInstruments.Skyline.AssetPerformanceManagement.Common;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Repository.Calibration.Model
{
    /// <summary>
    /// The type of calibration
    /// </summary>
    [MapToPublicEnum(typeof(SkylineMessageLibrary.AssetPerformanceManagementMessageObjects.CalibrationType))]
    internal enum CalibrationTypeEntry
    {
        /// <summary>
        /// Internal calibration.
        /// </summary>
        SelfCalibration,

        /// <summary>
        /// External calibration.
        /// </summary>
        ExternalCalibration
    }
}
