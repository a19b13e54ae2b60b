/*
 * Describes a MongoDB index to be created: its keys, name, uniqueness and partial filter, all
 * fixed at construction.
 */
using MongoDB.Driver;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Repository
{
    internal class MongoIndexSpecification<T>
        where T : class
    {
        public MongoIndexSpecification(IndexKeysDefinition<T> keysDefinition, string name, bool unique, FilterDefinition<T> partialFilterExpression)
        {
            KeysDefinition = keysDefinition;
            Name = name;
            Unique = unique;
            PartialFilterExpression = partialFilterExpression;
        }
        /// <summary>
        /// The shorter constructors chain to the full one. When left out, uniqueness defaults to
        /// false and the partial filter to the empty filter, which matches every document.
        /// </summary>
        public MongoIndexSpecification(IndexKeysDefinition<T> keysDefinition, string name, bool unique) : this(keysDefinition, name, unique, FilterDefinition<T>.Empty)
        {}

        public MongoIndexSpecification(IndexKeysDefinition<T> keysDefinition, string name) : this(keysDefinition, name, false, FilterDefinition<T>.Empty)
        {}

        public IndexKeysDefinition<T> KeysDefinition { get; }

        public string Name { get; }

        public bool Unique { get; }

        public FilterDefinition<T> PartialFilterExpression { get; }
    }
}
