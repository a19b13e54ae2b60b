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
            // There is one row per location entry. State is dereferenced for Connection and
            // Presence without a null check, so every entry needs a state. Headings reuse the
            // asset report names so the columns compare directly.
            ReportProperties = new List<ReportColumn<LocationHistoryReportModel>>()
            {
                new ReportColumn<LocationHistoryReportModel>("Name", h => h.AssetName),
                new ReportColumn<LocationHistoryReportModel>("Timestamp", h => AssetReportHelper.GetFormattedTimestampFromLocation(h.HistoryItem)),
                new ReportColumn<LocationHistoryReportModel>("System", h => h.HistoryItem.SystemName),
                new ReportColumn<LocationHistoryReportModel>("Connection", h => AssetReportHelper.GetFormattedConnection(h.HistoryItem.State)),
                new ReportColumn<LocationHistoryReportModel>("Minion Id", h => h.HistoryItem.MinionId),
                new ReportColumn<LocationHistoryReportModel>("Resource URI", h => h.HistoryItem.ResourceUri),
                new ReportColumn<LocationHistoryReportModel>("Parent", h => h.HistoryItem.Parent),
                new ReportColumn<LocationHistoryReportModel>("Slot Number", h => AssetReportHelper.GetFormattedSlotNumber(h.HistoryItem)),
                new ReportColumn<LocationHistoryReportModel>("Presence", h => h.HistoryItem.State.AssetPresence.ToString())
            };
        }

        public string ReportName => "Location History Report";

        public IEnumerable<ReportColumn<LocationHistoryReportModel>> ReportProperties { get; }

        /// <summary>
        /// Headings are derived from ReportProperties, keeping names and columns aligned.
        /// </summary>
        public IEnumerable<string> ReportColumns => ReportProperties.Select(prop => prop.Name);
    }
}
