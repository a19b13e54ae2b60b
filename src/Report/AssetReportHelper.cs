/*
 * Turns asset, calibration-history and location-history models into display strings for a report,
 * keeping no state. Each public getter for the current calibration goes through
 * TryGetLatestExternalCalibration or TryGetLatestSelfCalibration. When the asset does not support
 * that kind of calibration or has no record of it, the getter returns an empty string, and the two
 * type getters return the No message instead. Shared private formatters turn out-of-range values
 * into empty text: dates whose year is before the minimum valid calibration year, intervals below
 * 1, slot numbers of zero or less, and temperature readings that are NaN or below the lowest valid
 * temperature. External calibration dates are shown as short dates, while self-calibration dates
 * and location timestamps also carry the time.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using NationalInstruments.Skyline.AssetPerformanceManagement.Asset.Model;
using NationalInstruments.Skyline.AssetPerformanceManagement.Calibration.Model;
using NationalInstruments.Skyline.AssetPerformanceManagement.Core;
using NationalInstruments.Skyline.AssetPerformanceManagement.Core.Model;
using NationalInstruments.Skyline.AssetPerformanceManagement.Location.Model;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Report
{
    class AssetReportHelper
    {
        public static string GetFormattedConnection(AssetState assetState)
        {
            // Any of the three connected states gives the connected message; every other
            // connection state gives the disconnected message.
            return IsConnected(assetState.SystemConnection) ? ReportPolicyConstants.ConnectionStateConnected : ReportPolicyConstants.ConnectionStateDisconnected;
        }

        public static bool IsConnected(SystemConnectionState connectionState)
        {
            // Only these three values count as connected; any other SystemConnectionState value
            // returns false.
            return connectionState.Equals(SystemConnectionState.ConnectedUpdatePending)
                   || connectionState.Equals(SystemConnectionState.ConnectedUpdateSuccessful)
                   || connectionState.Equals(SystemConnectionState.ConnectedUpdateFailed);
        }

        public static string GetFormattedLatestExternalCalibrationDate(AssetModel assetModel)
        {
            ExternalCalibrationModel latestExternalCalibration;
            // A false result covers both an unsupported calibration type and a missing record, and
            // both give an empty string.
            if (!TryGetLatestExternalCalibration(assetModel, out latestExternalCalibration))
            {
                return string.Empty;
            }

            // FormatDate can still return an empty string when the stored date is before the
            // minimum valid year.
            return FormatDate(latestExternalCalibration.Date);
        }

        /// <summary>
        /// Callers must check the result before using the out value, which is null whenever this
        /// returns false, including when the asset supports external calibration but has no record.
        /// </summary>
        private static bool TryGetLatestExternalCalibration(AssetModel assetModel, out ExternalCalibrationModel latestExternalCalibration)
        {
            if (!assetModel.SupportsExternalCalibration)
            {
                latestExternalCalibration = null;
                return false;
            }

            latestExternalCalibration = assetModel.ExternalCalibration;

            return latestExternalCalibration != null;
        }

        private static string FormatDate(DateTime date)
        {
            // Only the years are compared. For example, if the minimum date fell in 2000, a date
            // of 1999-12-31 would give an empty string, while any date in 2000 would be formatted,
            // even one earlier than the minimum itself. ToShortDateString uses the current
            // culture's pattern.
            return date.Year < DateTimeUtilities.MinimumValidCalibrationDate.Year ? string.Empty : date.ToShortDateString();
        }

        public static string GetFormattedNextExternalCalibrationDate(AssetModel assetModel)
        {
            ExternalCalibrationModel latestExternalCalibration;
            if (!TryGetLatestExternalCalibration(assetModel, out latestExternalCalibration))
            {
                return string.Empty;
            }

            return FormatDate(latestExternalCalibration.NextRecommendedDate);
        }

        public static string GetFormattedExternalCalibrationInterval(AssetModel assetModel)
        {
            ExternalCalibrationModel latestExternalCalibration;
            if (!TryGetLatestExternalCalibration(assetModel, out latestExternalCalibration))
            {
                return string.Empty;
            }

            return FormatRecommendedInterval(latestExternalCalibration.RecommendedInterval);
        }

        private static string FormatRecommendedInterval(int recommendedInterval)
        {
            // A zero or negative interval is shown as empty, and 12 is shown as "12".
            return recommendedInterval < 1 ? string.Empty : recommendedInterval.ToString();
        }

        public static string GetFormattedExternalCalibrationTemperature(AssetModel assetModel)
        {
            ExternalCalibrationModel latestExternalCalibration;
            if (!TryGetLatestExternalCalibration(assetModel, out latestExternalCalibration))
            {
                return string.Empty;
            }

            return FormatCalibrationTemperature(latestExternalCalibration.TemperatureSensors);
        }

        /// <summary>
        /// An empty sensor list gives an empty string. A single sensor gives only its reading, with
        /// no name or brackets, and an invalid reading there becomes an empty string. With two or
        /// more sensors, each becomes "&lt;name: reading&gt;", or "&lt;reading&gt;" when unnamed,
        /// and the pieces are joined with no separator. For example, sensor "A" at 23.5 and an
        /// unnamed sensor at 24 give "&lt;A: 23.5&gt;&lt;24&gt;".
        /// </summary>
        private static string FormatCalibrationTemperature(IEnumerable<TemperatureSensor> temperatureSensors)
        {
            var stringBuilder = new StringBuilder();
            if (temperatureSensors.Count() == 1)
            {
                return FormatTemperatureReading(temperatureSensors.First().Reading, string.Empty);
            }

            foreach (var temperatureSensor in temperatureSensors)
            {
                var name = temperatureSensor.Name;
                // In the multi-sensor form, an invalid reading is replaced by the no-reading
                // message rather than left blank, so the bracket for that sensor still appears.
                var temperature = FormatTemperatureReading(temperatureSensor.Reading, ReportPolicyConstants.NoReadingForSensorMessage);
                if (string.IsNullOrEmpty(name))
                {
                    stringBuilder.AppendFormat("<{0}>", temperature);
                }
                else
                {
                    stringBuilder.AppendFormat("<{0}: {1}>", name, temperature);
                }
            }

            return stringBuilder.ToString();
        }

        private static string FormatTemperatureReading(double reading, string invalidTemperatureReadingMessage)
        {
            // NaN needs its own check because any comparison with NaN is false, so NaN would
            // otherwise pass the lower bound and be printed. The invariant culture keeps the
            // decimal point, so 23.5 prints as "23.5" in every locale.
            return double.IsNaN(reading) || reading < ReportPolicyConstants.LowestValidTemperature
                ? invalidTemperatureReadingMessage
                : reading.ToString(CultureInfo.InvariantCulture);
        }

        public static string GetFormattedExternalCalibrationType(AssetModel assetModel)
        {
            ExternalCalibrationModel latestExternalCalibration;
            // This returns No, not an empty string, when there is no external calibration; Yes
            // needs both a record and IsLimited.
            return TryGetLatestExternalCalibration(assetModel, out latestExternalCalibration) && latestExternalCalibration.IsLimited
                ? ReportPolicyConstants.YesMessage
                : ReportPolicyConstants.NoMessage;
        }

        public static string GetFormattedExternalCalibrationComments(AssetModel assetModel)
        {
            ExternalCalibrationModel latestExternalCalibration;
            if (!TryGetLatestExternalCalibration(assetModel, out latestExternalCalibration))
            {
                return string.Empty;
            }

            // The stored comment text is returned unchanged.
            return latestExternalCalibration.Comments;
        }

        public static string GetFormattedLatestSelfCalibrationDate(AssetModel assetModel)
        {
            CalibrationModel latestSelfCalibration;
            if (!TryGetLatestSelfCalibration(assetModel, out latestSelfCalibration))
            {
                return string.Empty;
            }

            // Self-calibration dates include the time, unlike external calibration dates, which
            // use FormatDate.
            return FormatDateAndTime(latestSelfCalibration.Date);
        }

        /// <summary>
        /// This follows the same contract as TryGetLatestExternalCalibration: the out value is null
        /// whenever the result is false.
        /// </summary>
        private static bool TryGetLatestSelfCalibration(AssetModel assetModel, out CalibrationModel latestSelfCalibration)
        {
            if (!assetModel.SupportsSelfCalibration)
            {
                latestSelfCalibration = null;
                return false;
            }

            latestSelfCalibration = assetModel.SelfCalibration;

            return latestSelfCalibration != null;
        }

        private static string FormatDateAndTime(DateTime date)
        {
            // This uses the same year-only cutoff as FormatDate but writes the round-trip format
            // from DateTimeUtilities.
            return date.Year < DateTimeUtilities.MinimumValidCalibrationDate.Year ? string.Empty : date.ToString(DateTimeUtilities.RoundTripDateTimeFormat);
        }

        public static string GetFormattedSelfCalibrationType(AssetModel assetModel)
        {
            CalibrationModel latestSelfCalibration;
            return TryGetLatestSelfCalibration(assetModel, out latestSelfCalibration) && latestSelfCalibration.IsLimited
                ? ReportPolicyConstants.YesMessage
                : ReportPolicyConstants.NoMessage;
        }

        public static string GetFormattedSelfCalibrationTemperature(AssetModel assetModel)
        {
            CalibrationModel latestSelfCalibration;
            if (!TryGetLatestSelfCalibration(assetModel, out latestSelfCalibration))
            {
                return string.Empty;
            }

            return FormatCalibrationTemperature(latestSelfCalibration.TemperatureSensors);
        }

        public static string GetFormattedName(AssetModel assetModel)
        {
            // A null or empty Name falls back to the VISA resource name, which is returned without
            // any check.
            if (!string.IsNullOrEmpty(assetModel.Name))
            {
                return assetModel.Name;
            }

            return assetModel.VisaResourceName;
        }

        public static string GetFormattedSlotNumber(AssetModel assetModel)
        {
            return FormatSlotNumber(assetModel.Location.SlotNumber);
        }

        private static string FormatSlotNumber(int slotNumber)
        {
            // Slot 0 or a negative slot is shown as empty.
            return slotNumber <= 0 ? string.Empty : slotNumber.ToString();
        }

        public static string GetFormattedCalibrationDate(CalibrationHistoryModel calibrationHistoryModel)
        {
            // Only the ExternalCalibration type gets a date-only string; every other calibration
            // type includes the time.
            return calibrationHistoryModel.CalibrationType == CalibrationType.ExternalCalibration
                ? FormatDate(calibrationHistoryModel.Date)
                : FormatDateAndTime(calibrationHistoryModel.Date);
        }

        public static string GetFormattedRecommendedInterval(CalibrationHistoryModel calibrationHistoryModel)
        {
            return FormatRecommendedInterval(calibrationHistoryModel.RecommendedInterval);
        }

        public static string GetFormattedExternalCalibrationNextDate(CalibrationHistoryModel calibrationHistoryModel)
        {
            // History rows are passed straight to FormatDate, with no check on calibration type or
            // support.
            return FormatDate(calibrationHistoryModel.NextRecommendedDate);
        }

        public static string GetFormattedCalibrationTemperature(CalibrationHistoryModel calibrationHistoryModel)
        {
            return FormatCalibrationTemperature(calibrationHistoryModel.TemperatureSensors);
        }

        public static string GetFormattedCalibrationIsLimited(CalibrationHistoryModel calibrationHistoryModel)
        {
            return calibrationHistoryModel.IsLimited ? ReportPolicyConstants.YesMessage : ReportPolicyConstants.NoMessage;
        }

        public static string GetFormattedTimestampFromLocation(LocationHistoryModel locationHistoryModel)
        {
            return FormatDateAndTime(locationHistoryModel.Timestamp);
        }

        public static string GetFormattedSlotNumber(LocationHistoryModel locationHistoryModel)
        {
            return FormatSlotNumber(locationHistoryModel.SlotNumber);
        }
    }
}
