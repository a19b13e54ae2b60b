/*
 * Holds a filter, an update definition and an upsert flag for one document update, and turns them
 * into an UpdateOneModel for bulk writes; the two-argument constructor leaves upsert off.
 */
using MongoDB.Driver;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Repository
{
    internal class MongoUpdateOperation<T>
        where T : class
    {
        public MongoUpdateOperation(FilterDefinition<T> filter, UpdateDefinition<T> update, bool isUpsert)
        {
            Filter = filter;
            Update = update;
            IsUpsert = isUpsert;
        }

        public MongoUpdateOperation(FilterDefinition<T> filter, UpdateDefinition<T> update) 
            : this(filter, update, false)
        {
        }

        public FilterDefinition<T> Filter { get; }

        public UpdateDefinition<T> Update { get; }

        /// <summary>
        /// Unlike Filter and Update, this flag stays settable after construction, and
        /// ToUpdateOneModel reads its value at call time.
        /// </summary>
        public bool IsUpsert { get; set; }

        public UpdateOneModel<T> ToUpdateOneModel()
        {
            return new UpdateOneModel<T>(Filter, Update) { IsUpsert = IsUpsert };
        }
    }
}
