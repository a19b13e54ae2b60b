/*
 * Generic MongoDB-backed implementation of IDataProvider for the single collection named by
 * documentName. Reads turn LINQ expressions or specification lists into driver filters and load
 * the results into lists, with paged reads applying skip and limit in the query. Inserts turn
 * driver write errors into ProviderDuplicateKeyException for duplicate keys and into
 * InvalidOperationException for anything else. The batch insert keeps going past duplicates and
 * reports them at the end. Derived classes can override most operations and call CreateIndex to
 * set up indexes.
 */
using MongoDB.Driver;
using NationalInstruments.Skyline.AssetPerformanceManagement.Core;
using NationalInstruments.Skyline.AssetPerformanceManagement.Core.Specifications;
using NationalInstruments.Skyline.DataStore.Providers.Mongo;
using NationalInstruments.Skyline.Shared.Helper;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Repository
{
    internal class MongoDataProvider<T> : IDataProvider<T>
        where T : class
    {
        protected readonly IMongoDataContext Context;
        protected readonly string DocumentName;

        public MongoDataProvider(IMongoDataContext context, string documentName)
        {
            Context = context;
            DocumentName = documentName;
        }

        protected IMongoCollection<T> Collection
        {
            get
            {
                // The collection is resolved from the context on every access rather than held, so
                // each operation looks it up by name.
                return Context.Database.GetCollection<T>(DocumentName);
            }
        }

        public virtual void Insert(T newItem)
        {
            try
            {
                Collection.InsertOne(newItem);
            }
            catch (MongoWriteException writeException)
            {
                // Only a duplicate key becomes the provider's own exception, carrying no
                // successful items and the rejected item as the failed one. Any other write error
                // is wrapped in InvalidOperationException, with the driver exception as inner.
                if (writeException.WriteError.Category == ServerErrorCategory.DuplicateKey)
                {
                    throw new ProviderDuplicateKeyException<T>(writeException.Message, Enumerable.Empty<T>(), newItem.ToEnumerable());
                }
                throw new InvalidOperationException(writeException.Message, writeException);
            }
        }

        public virtual void Insert(IEnumerable<T> newItems)
        {
            // Copying into a list enumerates the caller's sequence once and gives a work queue
            // that can be trimmed without touching the input.
            var itemsToInsert = new List<T>(newItems);
            var successItems = new List<T>();
            var failedItems = new List<T>();

            while (itemsToInsert.Any())
            {
                try
                {
                    // An ordered insert stops at the first failing document, so every document
                    // before the failed index is written and none after it.
                    Collection.InsertMany(itemsToInsert, new InsertManyOptions() { IsOrdered = true });
                    successItems.AddRange(itemsToInsert);
                    itemsToInsert.RemoveAll(t => true);
                }
                catch (MongoBulkWriteException bulkWriteException)
                {
                    var bulkWriteError = bulkWriteException.WriteErrors.FirstOrDefault(t => t.Category == ServerErrorCategory.DuplicateKey);
                    if (bulkWriteError != null)
                    {
                        // Trace with five queued items and a duplicate at index 2: items 0 and 1
                        // join successItems and item 2 joins failedItems. RemoveRange then drops
                        // the first three, and the next pass inserts the remaining two, whose
                        // error indexes count from the new front of the list.
                        var failedItem = itemsToInsert.ElementAt(bulkWriteError.Index);
                        failedItems.Add(failedItem);
                        var insertedItems = itemsToInsert.Take(bulkWriteError.Index);
                        successItems.AddRange(insertedItems);

                        itemsToInsert.RemoveRange(0, bulkWriteError.Index + 1);
                    }
                    else
                    {
                        // A bulk error with no duplicate key aborts the whole call, and items
                        // already inserted in earlier passes are not reported to the caller.
                        throw new InvalidOperationException(bulkWriteException.Message, bulkWriteException);
                    }
                }
            }

            // Duplicates are reported only after every other item has been tried, with both the
            // inserted and the rejected items listed; an empty input inserts nothing and throws
            // nothing.
            if (failedItems.Any())
            {
                throw new ProviderDuplicateKeyException<T>($"Multiple entries failed to be created because the unique keys already exist",
                    successItems,
                    failedItems);
            }
        }

        public virtual IEnumerable<T> Get(Expression<Func<T, bool>> match)
        {
            var filter = Builders<T>.Filter.Where(match);
            return Collection.Find(filter).ToList();
        }

        public virtual IEnumerable<T> Get(Expression<Func<T, bool>> match, PaginationQuery query)
        {
            if (match == null)
            {
                throw new ArgumentNullException(nameof(match));
            }
            if (query == null)
            {
                throw new ArgumentNullException(nameof(query));
            }
            var filter = Builders<T>.Filter.Where(match);
            // A negative Take becomes 0, and a limit of 0 in MongoDB means no limit, so a Take of
            // -1 returns every match after Skip.
            var take = query.Take > -1 ? query.Take : 0;
            return Collection.Find(filter)
                .Skip(query.Skip)
                .Limit(take)
                .ToList();
        }

        public IEnumerable<T> Get(
            IEnumerable<Specification<T>> specifications,
            PaginationQuery query)
        {
            if (specifications == null)
            {
                throw new ArgumentNullException(nameof(specifications));
            }
            if (query == null)
            {
                throw new ArgumentNullException(nameof(query));
            }

            var filter = CreateFilterDefinitionBasedOnSpecifications(specifications);

            var take = query.Take > -1 ? query.Take : 0;
            return Collection.Find(filter)
                .Skip(query.Skip)
                .Limit(take)
                .ToList();
        }

        private static FilterDefinition<T> CreateFilterDefinitionBasedOnSpecifications(IEnumerable<Specification<T>> specifications)
        {
            // The fold starts from the empty filter, which matches all documents, and ANDs in each
            // specification's expression. An empty list therefore returns everything, and each
            // added specification narrows the result.
            return specifications.Aggregate(
                Builders<T>.Filter.Empty,
                (filter, specification) => filter &
                    Builders<T>.Filter.Where(specification.ToExpression()));
        }

        public virtual IEnumerable<T> GetAll()
        {
            var filter = Builders<T>.Filter.Empty;
            return Collection.Find(filter).ToList();
        }

        public virtual void Delete(Expression<Func<T, bool>> match)
        {
            Collection.DeleteMany(match);
        }

        public virtual int Count(Expression<Func<T, bool>> match)
        {
            // The count runs on the server, and its long result is narrowed to int.
            return (int)Collection.Count(match);
        }

        public int CountAll()
        {
            var filter = Builders<T>.Filter.Empty;
            return (int)Collection.Count(filter);
        }

        protected void CreateIndex(MongoIndexSpecification<T> index)
        {
            try
            {
                CreateIndexInternal(index);
            }
            catch (MongoCommandException)
            {
                // If creating the index fails with a command error, the existing index of that
                // name is dropped and creation is tried once more. A failure in the drop or in the
                // second attempt propagates.
                Collection.Indexes.DropOne(index.Name);
                CreateIndexInternal(index);
            }
        }

        private void CreateIndexInternal(MongoIndexSpecification<T> index)
        {
            IMongoIndexManager<T> collectionIndexes = Collection.Indexes;
            IndexKeysDefinition<T> keysDefinition = index.KeysDefinition;
            // Name, uniqueness and partial filter expression are taken straight from the
            // specification.
            CreateIndexOptions<T> createOptions = new CreateIndexOptions<T>()
            {
                Name = index.Name,
                Unique = index.Unique,
                PartialFilterExpression = index.PartialFilterExpression
            };
            collectionIndexes.CreateOne(keysDefinition, createOptions);
        }
    }
}
