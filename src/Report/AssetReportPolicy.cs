/*
 * Defines the full asset report as an ordered table of named columns. Each column pairs a
 * column-name constant with a function that turns one AssetModel into that column's text. The
 * constructor builds the list once, and ReportColumns projects the same list to its names, so
 * headers and value selectors stay aligned by position. The 24 columns cover location and
 * connection, identity and hardware details, and the latest external and self calibration data.
 */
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
        /// <summary>
        /// Selectors are only stored here and run later, once per asset, when the columns are
        /// evaluated. A lambda that walks a.Location or a.Location.State throws
        /// NullReferenceException at that point if the chain has a null link, not at construction.
        /// </summary>
        public AssetReportPolicy()
        {
            // Entry order fixes column order in both ReportProperties and ReportColumns, so
            // inserting a column here shifts every later header and value together. Plain fields
            // are read directly and the BusType and AssetPresence values go through ToString. The
            // rest delegate to AssetReportHelper, either inside lambdas or as method groups taking
            // the whole AssetModel.
            ReportProperties = new List<ReportColumn<AssetModel>>()
            {
                new ReportColumn<AssetModel>(ReportPolicyConstants.MinionIdColumnName, a => a.Location.MinionId),
                new ReportColumn<AssetModel>(ReportPolicyConstants.SystemColumnName, a => a.Location.SystemName),
                new ReportColumn<AssetModel>(ReportPolicyConstants.ConnectionColumnName, a => AssetReportHelper.GetFormattedConnection(a.Location.State)),
                new ReportColumn<AssetModel>(ReportPolicyConstants.NameColumnName, AssetReportHelper.GetFormattedName),
                new ReportColumn<AssetModel>(ReportPolicyConstants.VendorColumnName, a => a.VendorName),
                new ReportColumn<AssetModel>(ReportPolicyConstants.ModelColumnName, a => a.ModelName),
                new ReportColumn<AssetModel>(ReportPolicyConstants.SerialNumberColumnName, a => a.SerialNumber),
                new ReportColumn<AssetModel>(ReportPolicyConstants.BusTypeColumnName, a => a.BusType.ToString()),
                new ReportColumn<AssetModel>(ReportPolicyConstants.ResourceUriColumnName, a => a.Location.ResourceUri),
                new ReportColumn<AssetModel>(ReportPolicyConstants.FirmwareVersionColumnName, a => a.FirmwareVersion),
                new ReportColumn<AssetModel>(ReportPolicyConstants.HardwareVersionColumnName, a => a.HardwareVersion),
                new ReportColumn<AssetModel>(ReportPolicyConstants.VisaResourceNameColumnName, a => a.VisaResourceName),
                new ReportColumn<AssetModel>(ReportPolicyConstants.ParentColumnName, a => a.Location.Parent),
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

        public string ReportName => ReportPolicyConstants.AssetReportName;

        /// <summary>
        /// Select over ReportProperties runs again on each enumeration, so the names always come
        /// out in the same order as the selectors, with no separate list to keep in sync.
        /// </summary>
        public IEnumerable<string> ReportColumns => ReportProperties.Select(prop => prop.Name);

        /// <summary>
        /// Get-only and assigned only in the constructor, so the column set is fixed for the life
        /// of the policy object.
        /// </summary>
        public IEnumerable<ReportColumn<AssetModel>> ReportProperties { get; }
    }
}
