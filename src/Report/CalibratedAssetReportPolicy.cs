using System.Collections.Generic;
using System.Linq;
using NationalInstruments.Skyline.AssetPerformanceManagement.Asset.Model;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Report
{
    /// <summary>
    /// Policy for a calibrated asset report that includes calibrated asset properties.
    /// </summary>
    internal class CalibratedAssetReportPolicy : IReportPolicy<AssetModel>
    {
        public CalibratedAssetReportPolicy()
        {
            // This is a shorter form of the full asset column set that drops bus type, resource
            // URI, versions, VISA name and parent. Shared columns keep the same headings and
            // formatters as the assets report, so the same asset produces matching cells in both.
            // As in that report, Location and Location.State are dereferenced without a null
            // check.
            ReportProperties = new List<ReportColumn<AssetModel>>()
            {
                new ReportColumn<AssetModel>("Minion Id", a => a.Location.MinionId),
                new ReportColumn<AssetModel>("System", a => a.Location.SystemName),
                new ReportColumn<AssetModel>("Connection", a => AssetReportHelper.GetFormattedConnection(a.Location.State)),
                new ReportColumn<AssetModel>("Name", AssetReportHelper.GetFormattedName),
                new ReportColumn<AssetModel>("Vendor", a => a.VendorName),
                new ReportColumn<AssetModel>("Model", a => a.ModelName),
                new ReportColumn<AssetModel>("Serial Number", a => a.SerialNumber),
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
        public string ReportName => "Calibrated Assets Report";

        /// <summary>
        /// Headings are derived from ReportProperties, so they cannot drift from the column order.
        /// </summary>
        public IEnumerable<string> ReportColumns => ReportProperties.Select(prop => prop.Name);

        public IEnumerable<ReportColumn<AssetModel>> ReportProperties { get; }
    }
}
