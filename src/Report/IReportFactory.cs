/*
 * Declares creators of report generators, each typed to the model its rows come from: AssetModel
 * for both asset reports, or a dedicated history model.
 */
using NationalInstruments.Skyline.AssetPerformanceManagement.Asset.Model;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Report
{
    internal interface IReportFactory
    {
        IReportGenerator<AssetModel> CreateCalibratedAssetsReportGenerator();

        IReportGenerator<AssetModel> CreateAssetsReportGenerator();

        IReportGenerator<CalibrationHistoryReportModel> CreateCalibrationHistoryReportGenerator();

        IReportGenerator<LocationHistoryReportModel> CreateLocationHistoryReportGenerator();
    }
}
