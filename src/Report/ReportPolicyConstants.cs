/*
 * Holds the fixed strings that report policies use as report names, CSV column headers and cell
 * texts, plus one temperature floor.
 */
using System;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Report
{
    internal static class ReportPolicyConstants
    {
        /// <summary>
        /// -273.15 is absolute zero in Celsius, the unit the temperature column headers name, so no
        /// physical reading can lie below it.
        /// </summary>
        public const double LowestValidTemperature = -273.15;

        /// <summary>
        /// These four report names match the four generator kinds the report factory creates.
        /// </summary>
        public const string AssetReportName = "Assets Report";

        public const string CalibratedAssetReportName = "Calibrated Assets Report";

        public const string CalibrationHistoryReportName = "Calibration History Report";

        public const string LocationHistoryReportName = "Location History Report";

        /// <summary>
        /// Text placed in a temperature cell instead of a number when there is no sensor reading.
        /// </summary>
        public const string NoReadingForSensorMessage = "No temperature sensor data";

        /// <summary>
        /// Yes and No are the text forms of true and false in report cells.
        /// </summary>
        public const string YesMessage = "Yes";

        public const string NoMessage = "No";

        /// <summary>
        /// Column header strings start here; each value is the literal header text, so changing one
        /// changes the CSV output that readers of the report see.
        /// </summary>
        public const string MinionIdColumnName = "Minion Id";

        public const string SystemColumnName = "System";

        public const string ConnectionColumnName = "Connection";

        public const string NameColumnName = "Name";

        public const string VendorColumnName = "Vendor";

        public const string ModelColumnName = "Model";

        public const string SerialNumberColumnName = "Serial Number";

        public const string BusTypeColumnName = "Bus Type";

        public const string ResourceUriColumnName = "Resource URI";

        public const string FirmwareVersionColumnName = "Firmware Version";

        public const string HardwareVersionColumnName = "Hardware Version";

        public const string VisaResourceNameColumnName = "VISA Resource Name";

        public const string ParentColumnName = "Parent";

        public const string SlotNumberColumnName = "Slot Number";

        public const string PresenceColumnName = "Presence";

        /// <summary>
        /// Header text differs from the constant name here: LatestExternalCalibrationDate reads as
        /// Last External Calibration Date, and ExternalCalibrationNextDate reads as Recommended
        /// Calibration Date.
        /// </summary>
        public const string LatestExternalCalibrationDateColumnName = "Last External Calibration Date";

        public const string ExternalCalibrationNextDateColumnName = "Recommended Calibration Date";

        /// <summary>
        /// This header states months and the temperature headers state Celsius, so any value
        /// written under them must already be in those units.
        /// </summary>
        public const string RecommendedExternalCalibrationIntervalColumnName = "External Calibration Recommended Interval (Months)";

        public const string ExternalCalibrationTemperatureColumnName = "External Calibration Temperature (Celsius)";

        public const string ExternalCalibrationIsLimitedColumnName = "External Calibration Is Limited";

        public const string ExternalCalibrationCommentsColumnName = "External Calibration Comments";

        public const string LatestSelfCalibrationDateColumnName = "Last Self-Calibration Date";

        public const string SelfCalibrationIsLimitedColumnName = "Self-Calibration Is Limited";

        public const string SelfCalibrationTemperatureColumnName = "Self-Calibration Temperature (Celsius)";

        /// <summary>
        /// These are cell texts for connection state, not column headers.
        /// </summary>
        public const string ConnectionStateConnected = "Connected";

        public const string ConnectionStateDisconnected = "Disconnected";

        /// <summary>
        /// From here on the headers carry no External or Self prefix, which suits history rows that
        /// state their kind in a separate Calibration Type column.
        /// </summary>
        public const string TimestampColumnName = "Timestamp";

        public const string CalibrationDateColumnName = "Calibration Date";

        public const string CalibrationTypeColumnName = "Calibration Type";

        public const string CalibrationEntryColumnName = "Calibration Entry";

        public const string UserColumnName = "User";

        public const string TemperatureColumnName = "Temperature (Celsius)";

        public const string IsLimitedColumnName = "Is Limited";

        public const string CommentsColumnName = "Comments";
    }
}
