// Stand-in for this service's public data objects (NationalInstruments.Skyline.SkylineMessageLibrary.AssetPerformanceManagementMessageObjects).
namespace NationalInstruments.Skyline.SkylineMessageLibrary.AssetPerformanceManagementMessageObjects
{
    /// <summary>
    /// The calibration policy of the service.
    /// </summary>
    public class CalibrationPolicy
    {
        /// <summary>
        /// How many days before an asset's recommended external calibration date its calibration
        /// counts as approaching the due date.
        /// </summary>
        public int DaysForApproachingCalibrationDueDate { get; set; }
    }
}
