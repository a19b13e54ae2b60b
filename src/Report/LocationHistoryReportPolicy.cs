/*
 * Lays out the location history report as nine ordered columns over LocationHistoryReportModel.
 * Each row is one past location entry together with its asset's name. ReportColumns projects the
 * names from the same list the constructor builds, which keeps headers and selectors aligned by
 * position.
 */
using System.Collections.Generic;
using System.Linq;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Report
{
    /// <summary>
    /// Policy for a location history report.
    /// </summary>
    internal class LocationHistoryReportPolicy : IReportPolicy<LocationHistoryReportModel>
    {
        public LocationHistoryReportPolicy()
        {
            // Values come straight from the history entry except the timestamp, connection and
            // slot number, which go through AssetReportHelper. Presence reads HistoryItem.State
            // directly, so a null State throws when that column is evaluated.
            ReportProperties = new List<ReportColumn<LocationHistoryReportModel>>()
            {
                new ReportColumn<LocationHistoryReportModel>(ReportPolicyConstants.NameColumnName, h => h.AssetName),
                new ReportColumn<LocationHistoryReportModel>(ReportPolicyConstants.TimestampColumnName, h => AssetReportHelper.GetFormattedTimestampFromLocation(h.HistoryItem)),
                new ReportColumn<LocationHistoryReportModel>(ReportPolicyConstants.SystemColumnName, h => h.HistoryItem.SystemName),
                new ReportColumn<LocationHistoryReportModel>(ReportPolicyConstants.ConnectionColumnName, h => AssetReportHelper.GetFormattedConnection(h.HistoryItem.State)),
                new ReportColumn<LocationHistoryReportModel>(ReportPolicyConstants.MinionIdColumnName, h => h.HistoryItem.MinionId),
                new ReportColumn<LocationHistoryReportModel>(ReportPolicyConstants.ResourceUriColumnName, h => h.HistoryItem.ResourceUri),
                new ReportColumn<LocationHistoryReportModel>(ReportPolicyConstants.ParentColumnName, h => h.HistoryItem.Parent),
                new ReportColumn<LocationHistoryReportModel>(ReportPolicyConstants.SlotNumberColumnName, h => AssetReportHelper.GetFormattedSlotNumber(h.HistoryItem)),
                new ReportColumn<LocationHistoryReportModel>(ReportPolicyConstants.PresenceColumnName, h => h.HistoryItem.State.AssetPresence.ToString())
            };
        }

        public string ReportName => ReportPolicyConstants.LocationHistoryReportName;

        public IEnumerable<ReportColumn<LocationHistoryReportModel>> ReportProperties { get; }

        /// <summary>
        /// Names are projected from ReportProperties on each enumeration, in list order.
        /// </summary>
        public IEnumerable<string> ReportColumns => ReportProperties.Select(prop => prop.Name);
    }
}
