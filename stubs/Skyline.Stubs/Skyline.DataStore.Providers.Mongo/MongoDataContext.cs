// Stand-in for the data store library's MongoDB data context (NationalInstruments.Skyline.DataStore.Providers.Mongo).
using System;
using MongoDB.Driver;

namespace NationalInstruments.Skyline.DataStore.Providers.Mongo
{
    /// <summary>
    /// A MongoClient for the server named by the connection settings and the database they name.
    /// Creating it does not connect; the first operation does, and fails with a TimeoutException
    /// after the settings' server selection timeout when no server answers.
    /// </summary>
    public class MongoDataContext : IMongoDataContext
    {
        /// <summary>
        /// Creates a data context.
        /// </summary>
        /// <param name="connectionSettings">Where the server is and which database to use.</param>
        public MongoDataContext(ConnectionSettings connectionSettings)
        {
            if (connectionSettings == null)
            {
                throw new ArgumentNullException(nameof(connectionSettings));
            }

            var clientSettings = new MongoClientSettings
            {
                Server = new MongoServerAddress(connectionSettings.Host, connectionSettings.Port),
                ServerSelectionTimeout = connectionSettings.ServerSelectionTimeout,
                ConnectTimeout = connectionSettings.ServerSelectionTimeout
            };
            var client = new MongoClient(clientSettings);
            Database = client.GetDatabase(connectionSettings.DatabaseName);
        }

        /// <summary>
        /// Gets the database that holds the service's collections.
        /// </summary>
        public IMongoDatabase Database { get; }
    }
}
