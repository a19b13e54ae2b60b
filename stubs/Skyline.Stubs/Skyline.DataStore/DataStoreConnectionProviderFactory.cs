// Stand-in for the data store library's exported connection provider factory (NationalInstruments.Skyline.DataStore).
using System.ComponentModel.Composition;
using NationalInstruments.Skyline.DataStore.Providers.Mongo;
using NationalInstruments.Skyline.Shared.Service;

namespace NationalInstruments.Skyline.DataStore
{
    /// <summary>
    /// The MEF part that services import to learn where their data store is. It lives in the
    /// assembly that holds IDataStoreMigrator, which the service's composition host loads.
    /// </summary>
    [Export(typeof(IDataStoreConnectionProviderFactory))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class DataStoreConnectionProviderFactory : IDataStoreConnectionProviderFactory
    {
        /// <summary>
        /// Creates a provider that reads the MongoDB connection from the service settings.
        /// </summary>
        /// <param name="serviceSettings">The service's settings.</param>
        /// <returns>A new connection provider bound to those settings.</returns>
        public IDataStoreConnectionProvider CreateMongoDataStoreConnectionProvider(IServiceSettings serviceSettings)
        {
            return new MongoDataStoreConnectionProvider(serviceSettings);
        }
    }
}
