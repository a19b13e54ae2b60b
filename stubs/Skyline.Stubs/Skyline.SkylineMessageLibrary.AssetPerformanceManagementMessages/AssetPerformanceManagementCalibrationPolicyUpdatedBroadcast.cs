// Stand-in for this service's public message types (NationalInstruments.Skyline.SkylineMessageLibrary.AssetPerformanceManagementMessages).
using NationalInstruments.Skyline.MessageBus;
using NationalInstruments.Skyline.SkylineMessageLibrary.AssetPerformanceManagementMessageObjects;
using Newtonsoft.Json;

namespace NationalInstruments.Skyline.SkylineMessageLibrary.AssetPerformanceManagementMessages
{
    /// <summary>
    /// Tells every listener that the service's calibration policy changed, and what it is now.
    /// </summary>
    public class AssetPerformanceManagementCalibrationPolicyUpdatedBroadcast : BroadcastMessage
    {
        [JsonConstructor]
        private AssetPerformanceManagementCalibrationPolicyUpdatedBroadcast()
        {
        }

        /// <summary>
        /// Creates the broadcast.
        /// </summary>
        /// <param name="calibrationPolicy">The calibration policy now in force.</param>
        public AssetPerformanceManagementCalibrationPolicyUpdatedBroadcast(CalibrationPolicy calibrationPolicy)
        {
            CalibrationPolicy = calibrationPolicy;
        }

        /// <summary>
        /// The calibration policy now in force.
        /// </summary>
        [JsonProperty]
        public CalibrationPolicy CalibrationPolicy { get; private set; }
    }
}
