// Stand-in for the data store library's connection provider contract (NationalInstruments.Skyline.DataStore).
namespace NationalInstruments.Skyline.DataStore
{
    /// <summary>
    /// Tells where a data store is and which database to use.
    /// </summary>
    public interface IDataStoreConnectionProvider
    {
        /// <summary>
        /// Gets the settings for connecting to the data store.
        /// </summary>
        /// <returns>The connection settings.</returns>
        ConnectionSettings GetDataStoreConnectionSettings();
    }
}
