/*
 * Creates the report generators, each pairing a new ReportGenerator with the report policy that
 * fixes the columns and file name for one kind of report.
 */
using System.ComponentModel.Composition;
using NationalInstruments.Skyline.AssetPerformanceManagement.Asset.Model;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Report
{
    /// <summary>
    /// Exported to MEF under IReportFactory with a shared creation policy, so a container hands out
    /// one factory instance, while each Create call still builds a new generator.
    /// </summary>
    [Export(typeof(IReportFactory))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal class ReportFactory : IReportFactory
    {
        public IReportGenerator<AssetModel> CreateCalibratedAssetsReportGenerator()
        {
            return new ReportGenerator<AssetModel>(new CalibratedAssetReportPolicy());
        }

        public IReportGenerator<AssetModel> CreateAssetsReportGenerator()
        {
            return new ReportGenerator<AssetModel>(new AssetReportPolicy());
        }

        public IReportGenerator<CalibrationHistoryReportModel> CreateCalibrationHistoryReportGenerator()
        {
            return new ReportGenerator<CalibrationHistoryReportModel>(new CalibrationHistoryReportPolicy());
        }

        public IReportGenerator<LocationHistoryReportModel> CreateLocationHistoryReportGenerator()
        {
            return new ReportGenerator<LocationHistoryReportModel>(new LocationHistoryReportPolicy());
        }
    }
}
