// Stand-in for the data store library's connection provider factory contract (NationalInstruments.Skyline.DataStore).
using NationalInstruments.Skyline.Shared.Service;

namespace NationalInstruments.Skyline.DataStore
{
    /// <summary>
    /// Creates the providers that tell a service how to reach its data store.
    /// </summary>
    public interface IDataStoreConnectionProviderFactory
    {
        /// <summary>
        /// Creates a provider of MongoDB connection settings read from the service settings.
        /// </summary>
        /// <param name="serviceSettings">The service's settings.</param>
        /// <returns>The connection provider.</returns>
        IDataStoreConnectionProvider CreateMongoDataStoreConnectionProvider(IServiceSettings serviceSettings);
    }
}
