/*
 * Lays out the calibration history report as ten ordered columns over
 * CalibrationHistoryReportModel. Each row pairs one calibration history entry with the name of the
 * asset it belongs to. The constructor builds the column list once, and ReportColumns reads the
 * header names from that same list, so they stay in step with the value selectors.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Report
{
    /// <summary>
    /// Policy for a calibration history report.
    /// </summary>
    internal class CalibrationHistoryReportPolicy : IReportPolicy<CalibrationHistoryReportModel>
    {
        public CalibrationHistoryReportPolicy()
        {
            // Apart from the asset name, every selector reads h.HistoryItem, so the columns that
            // dereference it directly throw for a row whose HistoryItem is null. A null User gives
            // a null cell through the ?. operator rather than an exception. CalibrationType and
            // CalibrationMode are rendered with ToString, while the date, interval, next date,
            // temperature and limited values go through AssetReportHelper.
            ReportProperties = new List<ReportColumn<CalibrationHistoryReportModel>>()
            {
                new ReportColumn<CalibrationHistoryReportModel>(ReportPolicyConstants.NameColumnName, h => h.AssetName),
                new ReportColumn<CalibrationHistoryReportModel>(ReportPolicyConstants.CalibrationDateColumnName, h => AssetReportHelper.GetFormattedCalibrationDate(h.HistoryItem)),
                new ReportColumn<CalibrationHistoryReportModel>(ReportPolicyConstants.CalibrationTypeColumnName, h => h.HistoryItem.CalibrationType.ToString()),
                new ReportColumn<CalibrationHistoryReportModel>(ReportPolicyConstants.RecommendedExternalCalibrationIntervalColumnName, h => AssetReportHelper.GetFormattedRecommendedInterval(h.HistoryItem)),
                new ReportColumn<CalibrationHistoryReportModel>(ReportPolicyConstants.ExternalCalibrationNextDateColumnName, h => AssetReportHelper.GetFormattedExternalCalibrationNextDate(h.HistoryItem)),
                new ReportColumn<CalibrationHistoryReportModel>(ReportPolicyConstants.CalibrationEntryColumnName, h => h.HistoryItem.CalibrationMode.ToString()),
                new ReportColumn<CalibrationHistoryReportModel>(ReportPolicyConstants.UserColumnName, h => h.HistoryItem.User?.DisplayName),
                new ReportColumn<CalibrationHistoryReportModel>(ReportPolicyConstants.TemperatureColumnName, h => AssetReportHelper.GetFormattedCalibrationTemperature(h.HistoryItem)),
                new ReportColumn<CalibrationHistoryReportModel>(ReportPolicyConstants.IsLimitedColumnName, h => AssetReportHelper.GetFormattedCalibrationIsLimited(h.HistoryItem)),
                new ReportColumn<CalibrationHistoryReportModel>(ReportPolicyConstants.CommentsColumnName, h => h.HistoryItem.Comments)
            };
        }

        public string ReportName => ReportPolicyConstants.CalibrationHistoryReportName;

        public IEnumerable<ReportColumn<CalibrationHistoryReportModel>> ReportProperties { get; }

        /// <summary>
        /// Derived from ReportProperties on each enumeration, in the same order as the selectors.
        /// </summary>
        public IEnumerable<string> ReportColumns => ReportProperties.Select(prop => prop.Name);
    }
}
