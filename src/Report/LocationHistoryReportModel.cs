using NationalInstruments.Skyline.AssetPerformanceManagement.Location.Model;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Report
{
    /// <summary>
    /// Represents a historical location entry and asset name for report generation.
    /// </summary>
    internal class LocationHistoryReportModel
    {
        /// <summary>
        /// Pairs one location entry with the asset's name, so each row carries the name directly.
        /// </summary>
        public LocationHistoryReportModel(string assetName, LocationHistoryModel historyItem)
        {
            AssetName = assetName;
            HistoryItem = historyItem;
        }

        public string AssetName { get; private set; }
        public LocationHistoryModel HistoryItem { get; private set; }
    }
}
