using System.Collections.Generic;
using NationalInstruments.Skyline.AssetPerformanceManagement.Asset.Model;
using NationalInstruments.Skyline.AssetPerformanceManagement.Calibration.Model;
using NationalInstruments.Skyline.AssetPerformanceManagement.Core;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Calibration
{
    /// <summary>
    /// Defines how an instance of the CalibratableAssetsFacade interface should expose operations relating to calibratable assets.
    /// </summary>
    internal interface ICalibratableAssetsFacade
    {
        /// <summary>
        /// Gets all Calibratable Assets known to the service.
        /// </summary>
        /// <param name="query">The query object containing information related to pagination such as section to be displayed/number of items</param>
        /// <returns>A collection of calibratable assets.</returns>
        IEnumerable<AssetModel> GetCalibratableAssets(PaginationQuery query);

        /// <summary>
        /// Gets the number of calibratable assets.
        /// </summary>
        /// <returns>An instance of calibratable assets count</returns>
        CalibratableAssetsCount GetCalibratableAssetsCount();

        /// <summary>
        /// Gets the calibration history for an asset.
        /// </summary>
        /// <param name="assetIdentifier">The asset identifier.</param>
        /// <param name="query">The query object.</param>
        /// <returns>A collection of already existing calibration summaries.</returns>
        IEnumerable<CalibrationHistoryModel> GetCalibrationHistoryForAsset(string assetIdentifier, PaginationQuery query);

        /// <summary>
        /// Inserts the calibration information of a third-party asset into the database.
        /// </summary>
        /// <param name="assetIdentifier">The asset identifier.</param>
        /// <param name="nonNICalibration">The external calibration.</param>
        /// <param name="operatorName">Name of the operator.</param>
        /// <param name="operatorIdentifier">The operator identifier.</param>
        void InsertNonNICalibrationInformation(string assetIdentifier, ExternalCalibrationModel nonNICalibration, string operatorName, string operatorIdentifier);

        /// <summary>
        /// Deletes multiple calibrations.
        /// </summary>
        /// <param name="assetIdentifier">The asset identifier.</param>
        /// <param name="calibrationIds">The calibrations to be deleted.</param>
        void DeleteMultipleCalibrations(string assetIdentifier, IEnumerable<string> calibrationIds);
    }
}
