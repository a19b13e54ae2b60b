// Stand-in for this service's public data objects (NationalInstruments.Skyline.SkylineMessageLibrary.AssetPerformanceManagementMessageObjects).
namespace NationalInstruments.Skyline.SkylineMessageLibrary.AssetPerformanceManagementMessageObjects
{
    /// <summary>
    /// The keys a reported asset's <see cref="Property"/> can have. A property's key is the
    /// member's name, for example "ExternalCalibrationCalibrationDate".
    /// </summary>
    public enum AssetUpdatePropertyKeys
    {
        /// <summary>The asset's class: "Asset", "Dut", "Fixture" or "Undefined"; "Discovered" is not taken.</summary>
        AssetClass,

        /// <summary>The asset's name.</summary>
        AssetName,

        /// <summary>The asset's firmware version.</summary>
        FirmwareVersion,

        /// <summary>The asset's hardware version.</summary>
        HardwareVersion,

        /// <summary>The asset's VISA resource name.</summary>
        VisaResourceName,

        /// <summary>Whether the asset supports any calibration ("true" or "false").</summary>
        SupportsAnyCalibration,

        /// <summary>Whether the asset can calibrate itself ("true" or "false").</summary>
        SupportsSelfCalibration,

        /// <summary>Whether the asset can be calibrated externally ("true" or "false").</summary>
        SupportsExternalCalibration,

        /// <summary>The slot the asset is in (a whole number).</summary>
        LocationSlotNumber,

        /// <summary>The asset's parent, for example its chassis.</summary>
        LocationParent,

        /// <summary>The asset's resource URI in its system.</summary>
        LocationResourceUri,

        /// <summary>Whether the latest self calibration was limited ("true" or "false").</summary>
        SelfCalibrationIsLimited,

        /// <summary>When the latest self calibration was made (a date).</summary>
        SelfCalibrationCalibrationDate,

        /// <summary>The display name of the user who made the latest self calibration.</summary>
        SelfCalibrationOperatorDisplayName,

        /// <summary>The id of the user who made the latest self calibration.</summary>
        SelfCalibrationOperatorUserId,

        /// <summary>Whether the latest external calibration was limited ("true" or "false").</summary>
        ExternalCalibrationIsLimited,

        /// <summary>When the latest external calibration was made (a date).</summary>
        ExternalCalibrationCalibrationDate,

        /// <summary>The comments stored with the latest external calibration.</summary>
        ExternalCalibrationComments,

        /// <summary>The checksum of the latest external calibration's data.</summary>
        ExternalCalibrationChecksum,

        /// <summary>The recommended interval between external calibrations, in months.</summary>
        ExternalCalibrationRecommendedInterval,

        /// <summary>When the next external calibration is recommended (a date).</summary>
        ExternalCalibrationNextRecommendedDate,

        /// <summary>Whether the asset supports limited external calibrations ("true" or "false").</summary>
        ExternalCalibrationSupportsLimited,

        /// <summary>Whether calibration data can be written to the asset ("true" or "false").</summary>
        ExternalCalibrationSupportsWrite,

        /// <summary>The display name of the user who made the latest external calibration.</summary>
        ExternalCalibrationOperatorDisplayName,

        /// <summary>The id of the user who made the latest external calibration.</summary>
        ExternalCalibrationOperatorUserId
    }
}
