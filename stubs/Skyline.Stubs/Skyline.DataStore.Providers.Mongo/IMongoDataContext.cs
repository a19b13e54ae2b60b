// Stand-in for the data store library's MongoDB data context contract (NationalInstruments.Skyline.DataStore.Providers.Mongo).
using MongoDB.Driver;

namespace NationalInstruments.Skyline.DataStore.Providers.Mongo
{
    /// <summary>
    /// A connection to one MongoDB database.
    /// </summary>
    public interface IMongoDataContext
    {
        /// <summary>
        /// Gets the database that holds the service's collections.
        /// </summary>
        IMongoDatabase Database { get; }
    }
}
