/*
 * Base for MongoDB data providers that can change stored items. Subclasses supply the item-level
 * update rules, and this class gives them helpers that run one or many prepared update operations
 * against the collection.
 */
using System.Collections.Generic;
using System.Linq;
using MongoDB.Driver;
using NationalInstruments.Skyline.DataStore.Providers.Mongo;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Repository
{
    internal abstract class BaseMongoUpdatableDataProvider<T> : MongoDataProvider<T>, IUpdatableDataProvider<T>
        where T : class
    {
        protected BaseMongoUpdatableDataProvider(IMongoDataContext context, string documentName) : base(context, documentName) { }

        public abstract void InsertOrUpdate(T item);

        public abstract void Update(T updatedItem);

        public abstract void Update(IEnumerable<T> updatedItems);

        protected void Update(MongoUpdateOperation<T> update)
        {
            Collection.UpdateOne(update.Filter, update.Update, new UpdateOptions { IsUpsert = update.IsUpsert });
        }

        /// <summary>
        /// Sends all updates in one unordered bulk write, so the server may apply them in any order
        /// and goes on past a failed one.
        /// </summary>
        protected void Update(IEnumerable<MongoUpdateOperation<T>> updates)
        {
            var mongoUpdates = updates.Select(update => update.ToUpdateOneModel());
            Collection.BulkWrite(mongoUpdates, new BulkWriteOptions(){ IsOrdered = false });
        }
    }
}
