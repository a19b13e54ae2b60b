using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;


namespace NationalInstruments.Skyline.AssetPerformanceManagement.Calibration.Model
{
    /// <summary>
    /// Defines the status of calibration for an asset.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum CalibrationStatus
    {
        /// <summary>
        /// The asset is successfully calibrated.
        /// </summary>
        [EnumMember(Value = "OK")] CalibrationOk,

        /// <summary>
        /// The asset is approaching calibration due date.
        /// </summary>
        [EnumMember(Value = "APPROACHING_RECOMMENDED_DUE_DATE")] ApproachingCalibrationDueDate,

        /// <summary>
        /// The asset is past calibration due date.
        /// </summary>
        [EnumMember(Value = "PAST_RECOMMENDED_DUE_DATE")]  PastCalibrationDueDate
    }

    /// <summary>
    /// Defines how the calibration of an asset is performed.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum CalibrationMode
    {
        /// <summary>
        /// The asset calibration is by a machine.
        /// </summary>
        [EnumMember(Value = "AUTOMATIC")] Automatic,

        /// <summary>
        /// The asset calibration is by a human.
        /// </summary>
        [EnumMember(Value = "MANUAL")] Manual
    }

    /// <summary>
    /// Defines the type of calibration for an asset.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    internal enum CalibrationType
    {
        /// <summary>
        /// Successful self calibration.
        /// </summary>
        [EnumMember(Value = "SELF_CALIBRATION")] SelfCalibration,

        /// <summary>
        /// Successful external calibration.
        /// </summary>
        [EnumMember(Value = "EXTERNAL_CALIBRATION")] ExternalCalibration
    }
}
