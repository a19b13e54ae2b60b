// Stand-in for this service's public data objects (NationalInstruments.Skyline.SkylineMessageLibrary.AssetPerformanceManagementMessageObjects).
using System;

namespace NationalInstruments.Skyline.SkylineMessageLibrary.AssetPerformanceManagementMessageObjects
{
    /// <summary>
    /// Conditions an asset must all meet to be returned by an asset query. Each condition is
    /// optional (null leaves it out) and applies only when its <see cref="FilterQuery{TValue}.Key"/>
    /// is the field name given below. Which operators a condition accepts depends on its field:
    /// text fields take the equality and contains operators, numbers and dates the equality and
    /// ordering operators, flags and states only the equality operators.
    /// </summary>
    public class QueryAssetsFilter
    {
        /// <summary>
        /// The serial number; key "SerialNumber".
        /// </summary>
        public FilterQuery<string> SerialNumberQuery { get; set; }

        /// <summary>
        /// The model name; key "ModelName".
        /// </summary>
        public FilterQuery<string> ModelNameQuery { get; set; }

        /// <summary>
        /// The asset's name; key "AssetName".
        /// </summary>
        public FilterQuery<string> NameQuery { get; set; }

        /// <summary>
        /// The vendor name; key "VendorName".
        /// </summary>
        public FilterQuery<string> VendorNameQuery { get; set; }

        /// <summary>
        /// The firmware version; key "FirmwareVersion".
        /// </summary>
        public FilterQuery<string> FirmwareVersionQuery { get; set; }

        /// <summary>
        /// The hardware version; key "HardwareVersion".
        /// </summary>
        public FilterQuery<string> HardwareVersionQuery { get; set; }

        /// <summary>
        /// The VISA resource name; key "VisaResourceName".
        /// </summary>
        public FilterQuery<string> VisaResourceNameQuery { get; set; }

        /// <summary>
        /// The name of the asset's system; key "SystemName".
        /// </summary>
        public FilterQuery<string> SystemNameQuery { get; set; }

        /// <summary>
        /// The id of the asset's system (minion); key "MinionId".
        /// </summary>
        public FilterQuery<string> MinionIdQuery { get; set; }

        /// <summary>
        /// The model number; key "ModelNumber".
        /// </summary>
        public FilterQuery<long> ModelNumberQuery { get; set; }

        /// <summary>
        /// The vendor number; key "VendorNumber".
        /// </summary>
        public FilterQuery<long> VendorNumberQuery { get; set; }

        /// <summary>
        /// The slot number; key "SlotNumber".
        /// </summary>
        public FilterQuery<int> SlotNumberQuery { get; set; }

        /// <summary>
        /// Whether the asset can calibrate itself; key "SupportsSelfCalibration".
        /// </summary>
        public FilterQuery<bool> SupportsSelfCalibrationQuery { get; set; }

        /// <summary>
        /// Whether the asset can be calibrated externally; key "SupportsExternalCalibration".
        /// </summary>
        public FilterQuery<bool> SupportsExternalCalibrationQuery { get; set; }

        /// <summary>
        /// The date of the latest external calibration; key "ExternalCalibration.Date".
        /// </summary>
        public FilterQuery<DateTime> LastExternalCalibrationDateQuery { get; set; }

        /// <summary>
        /// The next recommended external calibration date; key
        /// "ExternalCalibration.NextRecommendedDate".
        /// </summary>
        public FilterQuery<DateTime> NextRecommendedCalibrationDateQuery { get; set; }

        /// <summary>
        /// The date of the latest self calibration; key "SelfCalibration.Date".
        /// </summary>
        public FilterQuery<DateTime> LastSelfCalibrationDateQuery { get; set; }

        /// <summary>
        /// When the asset's record was last changed; key "LastUpdatedTimestamp".
        /// </summary>
        public FilterQuery<DateTime> LastUpdatedTimestampQuery { get; set; }

        /// <summary>
        /// Whether the asset is present in its system; key "AssetPresence".
        /// </summary>
        public FilterQuery<AssetPresenceStatus> AssetPresenceQuery { get; set; }

        /// <summary>
        /// The connection state of the asset's system; key "SystemConnection".
        /// </summary>
        public FilterQuery<SystemConnectionState> SystemConnectionQuery { get; set; }
    }
}
