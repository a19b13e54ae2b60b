using System;
using System.Collections.Generic;
using NationalInstruments.Skyline.AssetPerformanceManagement.Core;
using NationalInstruments.Skyline.AssetPerformanceManagement.Core.Specifications;
using NationalInstruments.Skyline.AssetPerformanceManagement.Repository.Asset.Model;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Repository.Asset
{
    /// <summary>
    /// Represents an Asset Information Data Store
    /// </summary>
    internal interface IAssetDataStore
    {
        /// <summary>
        /// Gets the number of assets that require calibration sooner than a specific <paramref name="date"/>.
        /// </summary>
        /// <param name="date">The day by which a device must be calibrated.</param>
        /// <returns>The number of assets that require calibration sooner than a specific <paramref name="date"/>.</returns>
        int GetAssetRequiringCalibrationBeforeDateCount(DateTime date);

        /// <summary>
        /// Gets all assets.
        /// </summary>
        /// <returns>The <see cref="AssetEntry"/>s.</returns>
        IEnumerable<AssetEntry> GetAll();

        /// <summary>
        /// Gets an asset by its unique identifier.
        /// </summary>
        /// <param name="assetIdentifier">The unique identifier for the asset.</param>
        /// <returns>An <see cref="AssetEntry"/> with the asset information.</returns>
        AssetEntry GetByIdentifier(string assetIdentifier);

        /// <summary>
        /// Gets the number of assets.
        /// </summary>
        /// <returns>The number of assets.</returns>
        int GetAssetsCount();

        /// <summary>
        /// Gets the number of assets that are being monitored.
        /// </summary>
        /// <returns>The number of assets that are being monitored.</returns>
        int GetActiveAssetsCount();

        /// <summary>
        /// Gets assets based on their identifier.
        /// </summary>
        /// <param name="assetIdentifiers">The unique identifier for the assets.</param>
        /// <returns>The assets</returns>
        IEnumerable<AssetEntry> GetByIdentifiers(IEnumerable<string> assetIdentifiers);

        /// <summary>
        /// Queries the assets.
        /// </summary>
        /// <param name="specifications">
        /// The query specifications. 
        /// </param>
        /// <param name="query">
        /// The query params used for paging.
        /// </param>
        /// <returns>A list of <see cref="AssetEntry"/>s.</returns>
        IEnumerable<AssetEntry> GetAssets(IEnumerable<Specification<AssetEntry>> specifications, PaginationQuery query);

        /// <summary>
        /// Gets a count of all assets that support calibration.
        /// </summary>
        /// <returns>Number of assets.</returns>
        int GetAssetsSupportingCalibrationCount();

        /// <summary>
        /// Gets all the assets that support some type of calibration.
        /// </summary>
        /// <returns>A list of Assets.</returns>
        IEnumerable<AssetEntry> GetAllCalibratedAssets();

        /// <summary>
        /// Gets a list of limited number of assets that support some type of calibration.
        /// </summary>
        /// <param name="query">Query for obtaining a specific set of results.</param>
        /// <returns>A list of Assets.</returns>
        IEnumerable<AssetEntry> GetPagedAssetsSupportingCalibration(PaginationQuery query);

        /// <summary>
        /// Inserts the specified asset entry or updates it if an entry with matching id exists.
        /// </summary>
        /// <param name="entry">The assets entry.</param>
        void InsertOrUpdate(AssetEntry entry);

        /// <summary>
        /// Inserts the asset entry in the store. If an entry with matching id exists, it will be ignored.
        /// </summary>
        /// <param name="entry">The asset entry.</param>
        void Insert(AssetEntry entry);

        /// <summary>
        /// Updates provided asset properties for an asset with provided asset identifier.
        /// </summary>
        /// <param name="assetIdentifier">Unique value used for asset identification.</param>
        /// <param name="properties">List of key value pairs (<see cref="UpdatableAssetProperty"/>: object).</param>
        void UpdateAssetProperties(string assetIdentifier, IEnumerable<KeyValuePair<UpdatableAssetProperty, object>> properties);

        /// <summary>
        /// Updates provided asset properties for a list of assets with provided asset identifiers.
        /// </summary>
        /// <param name="assetsWithPropertiesToUpdate">
        /// Dictionary of values where key represents assets identifiers and value
        /// represents list of key value pairs (<see cref="UpdatableAssetProperty "/>: object).
        /// </param>
        void UpdatePropertiesForMultipleAssets(IDictionary<string, IEnumerable<KeyValuePair<UpdatableAssetProperty, object>>> assetsWithPropertiesToUpdate);

        /// <summary>
        /// Deletes assets from the store.
        /// </summary>
        /// <param name="assetIdentifiers">The Asset Identifiers of the entries to be deleted.</param>
        void DeleteAssetsWithIdentifiers(IEnumerable<string> assetIdentifiers);
    }
}
