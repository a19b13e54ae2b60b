/*
 * Creates a provider of MongoDB collection names for the given service settings. A new provider is
 * made on each call, although the factory itself is a single shared part.
 */
using NationalInstruments.Skyline.Shared.Service;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Repository
{
    using System.ComponentModel.Composition;

    [Export(typeof(IAssetPerformanceManagementCollectionProviderFactory))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal class AssetPerformanceManagementCollectionProviderFactory : IAssetPerformanceManagementCollectionProviderFactory
    {
        public IAssetPerformanceManagementCollectionProvider CreateAssetPerformanceManagementMongoCollectionProvider(IServiceSettings serviceSettings)
        {
            return new AssetPerformanceManagementMongoCollectionProvider(serviceSettings);
        }
    }
}
