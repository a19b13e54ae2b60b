using System.Collections.Generic;
using NationalInstruments.Skyline.AssetPerformanceManagement.Asset.Model;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.SystemsManagement
{
    /// <summary>
    /// Component for providing synchornization between metadata in Skyline APM service and local Systems Management database.
    /// </summary>
    internal interface IMetadataSynchronizer
    {
        /// <summary>
        /// Synchronizes the asset metadata in local Systems Management database.
        /// </summary>
        /// <param name="asset">Asset for which keywords/properties are changed.</param>
        /// <param name="keywords">Asset keywords.</param>
        /// <param name="properties">Asset properties.</param>
        /// <returns>Represents the output of the metadata synchronization operation.</returns>
        SystemsManagementUpdateMetadataResponse SynchronizeAssetMetadata(
            AssetModel asset,
            IEnumerable<string> keywords,
            IDictionary<string, string> properties);
    }
}
