using NationalInstruments.Skyline.AssetPerformanceManagement.Calibration.Model;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Report
{
    /// <summary>
    /// Represents a calibration entry and asset name for report generation.
    /// </summary>
    internal class CalibrationHistoryReportModel
    {
        /// <summary>
        /// Pairs one history entry with the asset's name, so each row can carry the name without
        /// looking up the asset again.
        /// </summary>
        public CalibrationHistoryReportModel(string assetName, CalibrationHistoryModel historyItem)
        {
            AssetName = assetName;
            HistoryItem = historyItem;
        }

        public string AssetName { get; private set; }
        public CalibrationHistoryModel HistoryItem { get; private set; }
    }
}
