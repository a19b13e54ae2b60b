/*
 * Defines a narrower, calibration-focused asset report. It uses the same column-name and selector
 * pairs as the full asset report but drops the bus type, resource URI, firmware, hardware, VISA
 * resource name and parent columns, leaving 18 columns. The constructor builds the ordered list
 * once, and ReportColumns derives the headers from it, so names and value selectors line up by
 * position. The report is identified by its own ReportName constant.
 */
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
        /// <summary>
        /// Selectors run later, once per asset. Those that read a.Location or a.Location.State
        /// throw at that time if any link in the chain is null.
        /// </summary>
        public CalibratedAssetReportPolicy()
        {
            // The remaining columns keep the same relative order as in the full asset report, so
            // slot number follows serial number directly here. This list is separate from
            // AssetReportPolicy's, so editing a shared column in one policy leaves the other
            // unchanged.
            ReportProperties = new List<ReportColumn<AssetModel>>()
            {
                new ReportColumn<AssetModel>(ReportPolicyConstants.MinionIdColumnName, a => a.Location.MinionId),
                new ReportColumn<AssetModel>(ReportPolicyConstants.SystemColumnName, a => a.Location.SystemName),
                new ReportColumn<AssetModel>(ReportPolicyConstants.ConnectionColumnName, a => AssetReportHelper.GetFormattedConnection(a.Location.State)),
                new ReportColumn<AssetModel>(ReportPolicyConstants.NameColumnName, AssetReportHelper.GetFormattedName),
                new ReportColumn<AssetModel>(ReportPolicyConstants.VendorColumnName, a => a.VendorName),
                new ReportColumn<AssetModel>(ReportPolicyConstants.ModelColumnName, a => a.ModelName),
                new ReportColumn<AssetModel>(ReportPolicyConstants.SerialNumberColumnName, a => a.SerialNumber),
                new ReportColumn<AssetModel>(ReportPolicyConstants.SlotNumberColumnName, AssetReportHelper.GetFormattedSlotNumber),
                new ReportColumn<AssetModel>(ReportPolicyConstants.PresenceColumnName, a => a.Location.State.AssetPresence.ToString()),
                new ReportColumn<AssetModel>(ReportPolicyConstants.LatestExternalCalibrationDateColumnName, AssetReportHelper.GetFormattedLatestExternalCalibrationDate),
                new ReportColumn<AssetModel>(ReportPolicyConstants.ExternalCalibrationNextDateColumnName, AssetReportHelper.GetFormattedNextExternalCalibrationDate),
                new ReportColumn<AssetModel>(ReportPolicyConstants.RecommendedExternalCalibrationIntervalColumnName, AssetReportHelper.GetFormattedExternalCalibrationInterval),
                new ReportColumn<AssetModel>(ReportPolicyConstants.ExternalCalibrationTemperatureColumnName, AssetReportHelper.GetFormattedExternalCalibrationTemperature),
                new ReportColumn<AssetModel>(ReportPolicyConstants.ExternalCalibrationIsLimitedColumnName, AssetReportHelper.GetFormattedExternalCalibrationType),
                new ReportColumn<AssetModel>(ReportPolicyConstants.ExternalCalibrationCommentsColumnName, AssetReportHelper.GetFormattedExternalCalibrationComments),
                new ReportColumn<AssetModel>(ReportPolicyConstants.LatestSelfCalibrationDateColumnName, AssetReportHelper.GetFormattedLatestSelfCalibrationDate),
                new ReportColumn<AssetModel>(ReportPolicyConstants.SelfCalibrationIsLimitedColumnName, AssetReportHelper.GetFormattedSelfCalibrationType),
                new ReportColumn<AssetModel>(ReportPolicyConstants.SelfCalibrationTemperatureColumnName, AssetReportHelper.GetFormattedSelfCalibrationTemperature)
            };
        }

        public string ReportName => ReportPolicyConstants.CalibratedAssetReportName;

        /// <summary>
        /// Names come from ReportProperties in list order each time this is enumerated, matching
        /// the selectors one for one.
        /// </summary>
        public IEnumerable<string> ReportColumns => ReportProperties.Select(prop => prop.Name);

        /// <summary>
        /// Fixed after construction, since there is no setter.
        /// </summary>
        public IEnumerable<ReportColumn<AssetModel>> ReportProperties { get; }
    }
}
