using System.Collections.Generic;
using NationalInstruments.Skyline.AssetPerformanceManagement.Core;
using NationalInstruments.Skyline.AssetPerformanceManagement.Repository.Calibration.Model;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Repository.Calibration
{
    /// <summary>
    /// Represents a Calibration History Data Store
    /// </summary>
    internal interface ICalibrationHistoryDataStore
    {
        /// <summary>
        /// Gets the entire calibration history for an asset.
        /// </summary>
        /// <param name="assetIdentifier">The unique identifier for the asset.</param>
        /// <param name="query">The query params used for paging.</param>
        /// <returns>A list of <see cref="CalibrationHistoryEntry"/>s.</returns>
        IEnumerable<CalibrationHistoryEntry> GetEntireCalibrationHistoryForAsset(string assetIdentifier, PaginationQuery query);

        /// <summary>
        /// Gets the most recent calibration date for the asset.
        /// </summary>
        /// <param name="assetIdentifier">The unique identifier for the asset.</param>
        /// <param name="calibrationType">The type of calibration.</param>
        /// <returns>A <see cref="CalibrationHistoryEntry"/> with the latest Calibration Date.</returns>
        CalibrationHistoryEntry GetLatestCalibrationEntryForAsset(string assetIdentifier, CalibrationTypeEntry calibrationType);

        /// <summary>
        /// Inserts a new <paramref name="entry"/> in the calibration history. If an entry with matching id exists,
        /// it will be ignored.
        /// </summary>
        /// <param name="entry">The calibration entry to insert.</param>
        void Insert(CalibrationHistoryEntry entry);

        /// <summary>
        /// Deletes multiple calibration entries from the calibration history with matching ids.
        /// </summary>
        /// <remarks>If there are no matches for a specified id, no operation shall be performed.</remarks>
        /// <param name="ids">The ids of calibration entries which shall be deleted.</param>
        void DeleteMultipleCalibrationEntries(IEnumerable<string> ids);

        /// <summary>
        /// Deletes all the calibration history records for the specified <paramref name="assetIdentifier"/>.
        /// </summary>
        /// <param name="assetIdentifier">The asset id for which the calibration history should be deleted.</param>
        void DeleteCalibrationHistoryForAsset(string assetIdentifier);

        /// <summary>
        /// Deletes all calibration records for multiple identifiers from the store.
        /// </summary>
        /// <remarks>
        /// If none asset identifiers are found in the store then no operation is performed.
        /// If only part of the identifiers can be found in the store those calibration histories
        /// are removed.
        /// </remarks>
        /// <param name="assetIdentifiers">Collection of unique asset identifiers for assets that should be removed.</param>
        void DeleteCalibrationHistoryForMultipleAssets(IEnumerable<string> assetIdentifiers);
    }
}
