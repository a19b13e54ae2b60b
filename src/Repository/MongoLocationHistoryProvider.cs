/*
 * Provides location history entries from MongoDB. On construction it requests four separate
 * ascending, non-unique indexes: on the asset identifier, on the nested system connection and
 * asset presence state fields, and on the created date.
 */
using MongoDB.Driver;
using NationalInstruments.Skyline.AssetPerformanceManagement.Repository.Location.Model;
using NationalInstruments.Skyline.DataStore.Providers.Mongo;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Repository
{
    internal class MongoLocationHistoryProvider : MongoDataProvider<LocationHistoryEntry>
    {
        public MongoLocationHistoryProvider(IMongoDataContext context, string documentName) : base(context, documentName)
        {
            CreateIndexes();
        }

        private void CreateIndexes()
        {
            // The two-argument specification constructor leaves unique false and the partial
            // filter empty.
            var assetIdentifierIndex = new MongoIndexSpecification<LocationHistoryEntry>(
                    Builders<LocationHistoryEntry>.IndexKeys.Ascending(t => t.AssetIdentifier),
                    nameof(LocationHistoryEntry.AssetIdentifier)
                );
            CreateIndex(assetIdentifierIndex);

            // The key path reaches into AssetState, but nameof keeps only the last identifier, so
            // this index is named SystemConnection rather than a dotted path.
            var systemConnectionIndex = new MongoIndexSpecification<LocationHistoryEntry>(
                    Builders<LocationHistoryEntry>.IndexKeys.Ascending(t => t.AssetState.SystemConnection),
                    nameof(LocationHistoryEntry.AssetState.SystemConnection)
                );
            CreateIndex(systemConnectionIndex);

            // Named AssetPresence in the same way.
            var assetPresenceIndex = new MongoIndexSpecification<LocationHistoryEntry>(
                    Builders<LocationHistoryEntry>.IndexKeys.Ascending(t => t.AssetState.AssetPresence),
                    nameof(LocationHistoryEntry.AssetState.AssetPresence)
                );
            CreateIndex(assetPresenceIndex);

            var createdDateIndex = new MongoIndexSpecification<LocationHistoryEntry>(
                    Builders<LocationHistoryEntry>.IndexKeys.Ascending(t => t.CreatedDate),
                    nameof(LocationHistoryEntry.CreatedDate)
                );
            CreateIndex(createdDateIndex);

        }
    }
}
