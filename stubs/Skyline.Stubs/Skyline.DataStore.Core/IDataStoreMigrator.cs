// Stand-in for the data store library's migrator contract (NationalInstruments.Skyline.DataStore.Core).
using NationalInstruments.Skyline.MessageBus;
using NationalInstruments.Skyline.Shared.Service;

namespace NationalInstruments.Skyline.DataStore.Core
{
    /// <summary>
    /// Brings a service's database up to the data version its code expects.
    /// </summary>
    public interface IDataStoreMigrator
    {
        /// <summary>
        /// Migrates the database named by the service settings.
        /// </summary>
        /// <param name="serviceSettings">The service's settings, naming the database and its collections.</param>
        /// <returns>Null on success, otherwise the error that made the migration fail.</returns>
        Error MigrateDatabase(IServiceSettings serviceSettings);
    }
}
