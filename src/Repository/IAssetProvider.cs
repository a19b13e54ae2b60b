using System.Collections.Generic;
using NationalInstruments.Skyline.AssetPerformanceManagement.Repository.Asset;
using NationalInstruments.Skyline.AssetPerformanceManagement.Repository.Asset.Model;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Repository
{
    /// <summary>
    /// Provider of asset <see cref="AssetEntry"/> data items.
    /// </summary>
    internal interface IAssetProvider : IUpdatableDataProvider<AssetEntry>
    {
        /// <summary>
        /// Update all asset properties for provided asset entry.
        /// </summary>
        /// <param name="updatedItem">Asset entity to be used for full update.</param>
        /// <param name="properties">Properties which require update.</param>
        void Update(AssetEntry updatedItem, IEnumerable<UpdatableAssetProperty> properties);

        /// <summary>
        /// Update provided asset properties for a many assets.
        /// </summary>
        /// <param name="updatedItems">Assets entities to be used for full update.</param>
        /// <param name="properties">Properties to update per asset.</param>
        void Update(IEnumerable<AssetEntry> updatedItems, IDictionary<string, IEnumerable<UpdatableAssetProperty>> properties);
    }
}
