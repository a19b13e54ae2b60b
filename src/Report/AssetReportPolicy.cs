using System;
using System.Collections.Generic;
using System.Linq;
using NationalInstruments.Skyline.AssetPerformanceManagement.Asset.Model;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Report
{
    /// <summary>
    /// Policy for an asset report that includes default asset properties.
    /// </summary>
    internal class AssetReportPolicy : IReportPolicy<AssetModel>
    {
        public AssetReportPolicy()
        {
            // Columns are listed in the order they appear in the exported report, and each heading
            // comes from the column's name. Reordering or renaming an entry changes the report
            // layout that readers of the file see. Several selectors dereference Location and
            // Location.State directly, so an asset with no location would throw rather than yield
            // an empty cell.
            ReportProperties = new List<ReportColumn<AssetModel>>()
            {
                new ReportColumn<AssetModel>("Minion Id", a => a.Location.MinionId),
                new ReportColumn<AssetModel>("System", a => a.Location.SystemName),
                new ReportColumn<AssetModel>("Connection", a => AssetReportHelper.GetFormattedConnection(a.Location.State)),
                new ReportColumn<AssetModel>("Name", AssetReportHelper.GetFormattedName),
                new ReportColumn<AssetModel>("Vendor", a => a.VendorName),
                new ReportColumn<AssetModel>("Model", a => a.ModelName),
                new ReportColumn<AssetModel>("Serial Number", a => a.SerialNumber),
                new ReportColumn<AssetModel>("Bus Type", a => a.BusType.ToString()),
                new ReportColumn<AssetModel>("Resource URI", a => a.Location.ResourceUri),
                new ReportColumn<AssetModel>("Firmware Version", a => a.FirmwareVersion),
                new ReportColumn<AssetModel>("Hardware Version", a => a.HardwareVersion),
                new ReportColumn<AssetModel>("VISA Resource Name", a => a.VisaResourceName),
                new ReportColumn<AssetModel>("Parent", a => a.Location.Parent),
                new ReportColumn<AssetModel>("Slot Number", AssetReportHelper.GetFormattedSlotNumber),
                new ReportColumn<AssetModel>("Presence", a => a.Location.State.AssetPresence.ToString()),
                new ReportColumn<AssetModel>("Last External Calibration Date", AssetReportHelper.GetFormattedLatestExternalCalibrationDate),
                new ReportColumn<AssetModel>("Recommended Calibration Date", AssetReportHelper.GetFormattedNextExternalCalibrationDate),
                new ReportColumn<AssetModel>("External Calibration Recommended Interval (Months)", AssetReportHelper.GetFormattedExternalCalibrationInterval),
                new ReportColumn<AssetModel>("External Calibration Temperature (Celsius)", AssetReportHelper.GetFormattedExternalCalibrationTemperature),
                new ReportColumn<AssetModel>("External Calibration Is Limited", AssetReportHelper.GetFormattedExternalCalibrationType),
                new ReportColumn<AssetModel>("External Calibration Comments", AssetReportHelper.GetFormattedExternalCalibrationComments),
                new ReportColumn<AssetModel>("Last Self-Calibration Date", AssetReportHelper.GetFormattedLatestSelfCalibrationDate),
                new ReportColumn<AssetModel>("Self-Calibration Is Limited", AssetReportHelper.GetFormattedSelfCalibrationType),
                new ReportColumn<AssetModel>("Self-Calibration Temperature (Celsius)", AssetReportHelper.GetFormattedSelfCalibrationTemperature)
            };
        }

        /// <summary>
        /// The report's display name is a fixed string shared by every instance of this policy.
        /// </summary>
        public string ReportName => "Assets Report";

        /// <summary>
        /// Headings are derived from ReportProperties on each enumeration, so they always match the
        /// column list in count and order.
        /// </summary>
        public IEnumerable<string> ReportColumns => ReportProperties.Select(prop => prop.Name);

        /// <summary>
        /// Assigned once in the constructor and never replaced, so the column set stays fixed for
        /// the life of the policy.
        /// </summary>
        public IEnumerable<ReportColumn<AssetModel>> ReportProperties { get; }
    }
}
