// Stand-in for the data store library's setting names (NationalInstruments.Skyline.DataStore.Interfaces).
namespace NationalInstruments.Skyline.DataStore.Interfaces
{
    /// <summary>
    /// Names and defaults of the service settings that say where the MongoDB data store is. They sit
    /// beside the service's own "Mongo.*Collection" keys in its configuration section.
    /// </summary>
    public static class DataStoreSettingKeys
    {
        /// <summary>
        /// Host name or address of the MongoDB server.
        /// </summary>
        public const string MongoHost = "Mongo.Host";

        /// <summary>
        /// TCP port of the MongoDB server.
        /// </summary>
        public const string MongoPort = "Mongo.Port";

        /// <summary>
        /// Name of the database that holds the service's collections.
        /// </summary>
        public const string MongoDatabase = "Mongo.Database";

        /// <summary>
        /// Seconds an operation waits for a reachable server before it fails.
        /// </summary>
        public const string MongoServerSelectionTimeoutSeconds = "Mongo.ServerSelectionTimeoutSeconds";

        /// <summary>
        /// Host used when <see cref="MongoHost"/> is not set: this machine.
        /// </summary>
        public const string DefaultMongoHost = "127.0.0.1";

        /// <summary>
        /// Port used when <see cref="MongoPort"/> is not set: MongoDB's usual port.
        /// </summary>
        public const int DefaultMongoPort = 27017;

        /// <summary>
        /// Database used when <see cref="MongoDatabase"/> is not set.
        /// </summary>
        public const string DefaultMongoDatabase = "skyline";

        /// <summary>
        /// Seconds used when <see cref="MongoServerSelectionTimeoutSeconds"/> is not set; short, so
        /// that an unreachable database fails quickly.
        /// </summary>
        public const double DefaultMongoServerSelectionTimeoutSeconds = 3;
    }
}
