/*
 * Declares a factory that builds the collection-name provider for the Mongo store from service
 * settings.
 */
using NationalInstruments.Skyline.Shared.Service;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Repository
{
    internal interface IAssetPerformanceManagementCollectionProviderFactory
    {
        IAssetPerformanceManagementCollectionProvider CreateAssetPerformanceManagementMongoCollectionProvider(IServiceSettings serviceSettings);
    }
}
