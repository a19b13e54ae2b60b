using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using NationalInstruments.Skyline.AssetPerformanceManagement.Core;
using NationalInstruments.Skyline.AssetPerformanceManagement.Core.Specifications;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Repository
{
    /// <summary>
    /// A provider of the data that is stored in <see cref="IDataStoreWrapper" />. Works with a specific type of data
    /// related to the <see cref="IDataStoreWrapper" />.
    /// </summary>
    /// <typeparam name="T">
    /// The type of the <see cref="Object" /> to be stored in the underlying
    /// <see cref="IDataStoreWrapper" />.
    /// </typeparam>
    internal interface IDataProvider<T> where T : class
    {
        /// <summary>
        /// Add new item to the store. If item with matching ID exists, it will be ignored.
        /// </summary>
        /// <param name="newItem">The item to add.</param>
        void Insert(T newItem);

        /// <summary>
        /// Inserts multiple items to the store. If item with matching ID exists, it will be ignored.
        /// </summary>
        /// <param name="newItems">The items to add.</param>
        void Insert(IEnumerable<T> newItems);

        /// <summary>
        /// Get list of items by predicate.
        /// </summary>
        /// <param name="match">Predicate for querying list of <see cref="T"/>.</param>
        /// <returns>List of <see cref="T"/> that satisfy the <paramref name="match" /> predicate</returns>
        IEnumerable<T> Get(Expression<Func<T, bool>> match);

        /// <summary>
        /// Get list of items by predicate.
        /// </summary>
        /// <remarks>
        /// If the <paramref name="query"/> is defined, the method is considered
        /// to be used for paging. In that case it matters in which order the
        /// query operators are added.
        /// 
        /// For example: (3,2) will mean "do not display results 1, 2, 3 (skip 3),
        /// show results after that up to 2 (limit 2)"
        /// </remarks>
        /// <param name="match">Predicate for querying list of <see cref="T"/>.</param>
        /// <param name="query">The query params used for paging.</param>
        /// <returns></returns>
        IEnumerable<T> Get(Expression<Func<T, bool>> match, PaginationQuery query);

        /// <summary>
        /// Get all items by specifications that target <see cref="T"/>.
        /// </summary>
        /// <remarks>
        /// If the <paramref name="query"/> is defined, the method is considered
        /// to be used for paging. In that case it matters in which order the
        /// query operators are added.
        /// 
        /// For example: (3,2) will mean "do not display results 1, 2, 3 (skip 3),
        /// show results after that up to 2 (limit 2)"
        /// </remarks>
        /// <param name="specifications">The specifications to be satisfied for a <see cref="T"/> to be found.</param>
        /// <param name="query">The query params used for filtering.</param>
        /// <returns></returns>
        IEnumerable<T> Get(IEnumerable<Specification<T>> specifications, PaginationQuery query);

        /// <summary>
        /// Get the all items.
        /// </summary>
        /// <returns>List of all <see cref="T"/>. If it doesn't exist, empty list.</returns>
        IEnumerable<T> GetAll();

        /// <summary>
        /// Delete items from store that match provided predicate.
        /// </summary>
        /// <remarks>If no <see cref="T"/> satisfies the predicate, nothing will be deleted.</remarks>
        /// <param name="match">Predicate for matching items to delete.</param>
        void Delete(Expression<Func<T, bool>> match);

        /// <summary>
        /// Returns the total number of T's in the store.
        /// </summary>
        /// <param name="match">Predicate matching T's for counting.</param>
        /// <returns>The number of all T's.</returns>
        int Count(Expression<Func<T, bool>> match);

        /// <summary>
        /// Returns the total number of T's in the store.
        /// </summary>
        /// <returns>The number of all T's.</returns>
        int CountAll();
    }
}
