// Stand-in for the utilities library's MongoDB migration base (NationalInstruments.Skyline.SkylineUtilities).
using System;
using System.Collections.Generic;
using System.Globalization;
using MongoDB.Bson;
using MongoDB.Driver;

namespace NationalInstruments.Skyline.SkylineUtilities
{
    /// <summary>
    /// Runs a service's database migrations. The data version is kept in one document of the
    /// data-version collection (<c>{ Version: n }</c>); a database without it is at version 0.
    /// <see cref="Migrate"/> runs the migration registered for the current version, stores the
    /// version it returns, and repeats until <see cref="LatestVersion"/> is reached.
    /// </summary>
    public abstract class MongoMigrationManager
    {
        private const string VersionFieldName = "Version";

        private const int BackupBatchSize = 1000;

        private readonly IMongoDatabase _database;
        private readonly string _dataVersionCollectionName;

        /// <summary>
        /// Creates a migration manager.
        /// </summary>
        /// <param name="database">The database to migrate.</param>
        /// <param name="dataVersionCollectionName">The collection that keeps the data version.</param>
        protected MongoMigrationManager(IMongoDatabase database, string dataVersionCollectionName)
        {
            if (string.IsNullOrEmpty(dataVersionCollectionName))
            {
                throw new ArgumentException("A data version collection name is required.", nameof(dataVersionCollectionName));
            }

            _database = database ?? throw new ArgumentNullException(nameof(database));
            _dataVersionCollectionName = dataVersionCollectionName;
        }

        /// <summary>
        /// Gets the data version the service's code expects.
        /// </summary>
        public abstract int LatestVersion { get; }

        /// <summary>
        /// Gets the migrations by the version they start from; each returns the version it reached,
        /// which must be higher than the one it started from.
        /// </summary>
        protected IDictionary<int, Func<int>> Migrations { get; } = new Dictionary<int, Func<int>>();

        /// <summary>
        /// Migrates the database up to <see cref="LatestVersion"/>, storing the version after each
        /// step so that an interrupted migration resumes where it stopped. A database already at or
        /// beyond the latest version is left alone.
        /// </summary>
        /// <exception cref="InvalidOperationException">A needed migration is missing or does not raise the version.</exception>
        /// <exception cref="MongoException">The database failed.</exception>
        /// <exception cref="TimeoutException">No server was reachable.</exception>
        public void Migrate()
        {
            var version = ReadVersion();
            while (version < LatestVersion)
            {
                if (!Migrations.TryGetValue(version, out var migration))
                {
                    throw new InvalidOperationException(
                        $"No migration is registered for data version {version}; the latest version is {LatestVersion}.");
                }

                var reached = migration();
                if (reached <= version)
                {
                    throw new InvalidOperationException(
                        $"The migration from data version {version} returned version {reached}, which is not higher.");
                }

                WriteVersion(reached);
                version = reached;
            }
        }

        /// <summary>
        /// Copies every document of a collection into a new collection named
        /// "{collectionName}_backup_{UTC time as yyyyMMddHHmmss}" (with a counter added if that name is
        /// taken).
        /// </summary>
        /// <param name="collectionName">The collection to back up.</param>
        /// <returns>The backup collection's name, or null when the collection is missing or empty (no backup is made).</returns>
        protected string BackupCollection(string collectionName)
        {
            var source = _database.GetCollection<BsonDocument>(collectionName);
            string backupName = null;
            IMongoCollection<BsonDocument> backup = null;
            var batch = new List<BsonDocument>(BackupBatchSize);

            using (var cursor = source.Find(FilterDefinition<BsonDocument>.Empty).ToCursor())
            {
                foreach (var document in cursor.ToEnumerable())
                {
                    if (backup == null)
                    {
                        backupName = CreateBackupName(collectionName);
                        backup = _database.GetCollection<BsonDocument>(backupName);
                    }

                    batch.Add(document);
                    if (batch.Count == BackupBatchSize)
                    {
                        backup.InsertMany(batch);
                        batch.Clear();
                    }
                }
            }

            if (batch.Count > 0)
            {
                backup.InsertMany(batch);
            }

            return backupName;
        }

        private string CreateBackupName(string collectionName)
        {
            var baseName = $"{collectionName}_backup_{DateTime.UtcNow.ToString("yyyyMMddHHmmss", CultureInfo.InvariantCulture)}";
            var name = baseName;
            for (var counter = 1; CollectionExists(name); counter++)
            {
                name = $"{baseName}_{counter}";
            }
            return name;
        }

        private bool CollectionExists(string name)
        {
            var options = new ListCollectionNamesOptions
            {
                Filter = Builders<BsonDocument>.Filter.Eq("name", name)
            };
            using (var names = _database.ListCollectionNames(options))
            {
                return names.Any();
            }
        }

        private IMongoCollection<BsonDocument> DataVersionCollection =>
            _database.GetCollection<BsonDocument>(_dataVersionCollectionName);

        private int ReadVersion()
        {
            var document = DataVersionCollection.Find(FilterDefinition<BsonDocument>.Empty).FirstOrDefault();
            if (document == null)
            {
                return 0;
            }

            if (!document.TryGetValue(VersionFieldName, out var value) || !value.IsNumeric)
            {
                throw new InvalidOperationException(
                    $"The document in {_dataVersionCollectionName} has no numeric {VersionFieldName} field.");
            }
            return value.ToInt32();
        }

        private void WriteVersion(int version)
        {
            DataVersionCollection.ReplaceOne(
                FilterDefinition<BsonDocument>.Empty,
                new BsonDocument(VersionFieldName, version),
                new ReplaceOptions { IsUpsert = true });
        }
    }
}
