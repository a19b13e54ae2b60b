using System.Collections.Generic;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Repository
{
    /// <summary>
    /// A provider of the data that is stored in <see cref="IDataStoreWrapper" />. Works with a specific type of data
    /// related to the <see cref="IDataStoreWrapper" />.  This provider also support
    /// update operations.
    /// </summary>
    /// <typeparam name="T">
    /// The type of the <see cref="System.Object" /> to be stored in the underlying
    /// <see cref="IDataStoreWrapper" />.
    /// </typeparam>
    internal interface IUpdatableDataProvider<T> : IDataProvider<T> where T : class
    {
        /// <summary>
        /// Inserts the specified item. If an item with a matching id exists, it will be updated.
        /// </summary>
        /// <param name="item">The item.</param>
        void InsertOrUpdate(T item);

        /// <summary>
        /// Updates the item.
        /// </summary>
        /// <remarks>If no <see cref="T"/> with matching id exists, nothing will be updated.</remarks>
        /// <param name="updatedItem">The updated item.</param>
        void Update(T updatedItem);

        /// <summary>
        /// Updates multiple items.
        /// </summary>
        /// <remarks>If no <see cref="T"/> with matching id exists, nothing will be updated.</remarks>
        /// <param name="updatedItems">List of <see cref="T"/>.</param>
        void Update(IEnumerable<T> updatedItems);
    }
}
