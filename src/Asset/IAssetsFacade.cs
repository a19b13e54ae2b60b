using System.Collections.Generic;
using NationalInstruments.Skyline.AssetPerformanceManagement.Core;
using QueryAssetsFilter = NationalInstruments.Skyline.SkylineMessageLibrary.AssetPerformanceManagementMessageObjects.QueryAssetsFilter;
using NationalInstruments.Skyline.AssetPerformanceManagement.Errors;
using NationalInstruments.Skyline.AssetPerformanceManagement.Asset.Model;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Asset
{
    /// <summary>
    /// Defines how an instance of the AssetsFacade interface should publish and send requests on Messagebus
    /// and Http, process asset models and convert into corresponding message models to return values/operations
    /// </summary>
    internal interface IAssetsFacade
    {
        /// <summary>
        /// Gets assets from asset identifiers.
        /// </summary>
        /// <param name="assetIdentifiers">The asset identifiers.</param>
        /// <returns>List of found assets</returns>
        IEnumerable<AssetModel> GetAssets(IEnumerable<string> assetIdentifiers);

        /// <summary>
        /// Gets assets filtered by a query string, and paginated by applying the skip and top properties of a pagination filter object.
        /// Sorts results ascending by the PropertyName given in PaginationQuery.SortByPropertyNames.
        /// </summary>
        /// <param name="query">The query object containing information related to pagination such as section to be displayed/number of items</param>
        /// <returns>A collection of asset models matching this criteria.</returns>
        IEnumerable<AssetModel> GetAssets(PaginationQuery query);

        /// <summary>
        /// Gets assets filtered by a query string, and paginated by applying the skip and top properties of a pagination filter object.
        /// Sorts results ascending by the PropertyName given in PaginationQuery.SortByPropertyNames.
        /// </summary>
        /// <param name="filter">The filter to limit results with.</param>
        /// <param name="query">The query object containing information related to pagination such as section to be displayed/number of items</param>
        /// <returns>A collection of filtered assets</returns>
        IEnumerable<AssetModel> GetAssets(QueryAssetsFilter filter, PaginationQuery query);

        /// <summary>
        /// Gets the number of assets.
        /// </summary>
        /// <returns>The number of assets.</returns>
        AssetsCount GetAssetsCount();

        /// <summary>
        /// Deletes assets from the service. 
        /// </summary>
        /// <param name="assetIdentifiers">The asset identifiers.</param>
        void DeleteMultipleAssets(IEnumerable<string> assetIdentifiers);

        /// <summary>
        /// Returns the single asset that has the given identifier.
        /// </summary>
        AssetModel GetAssetByIdentifier(string assetIdentifier);

        /// <summary>
        /// Replaces or updates the keywords and properties of an asset and returns an error model
        /// describing the outcome.
        /// </summary>
        ErrorModel UpdateMetadataForAsset(string assetIdentifier, IEnumerable<string> keywords, IDictionary<string, string> properties);
	}
}
