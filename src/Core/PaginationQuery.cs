/*
 * Paging and ordering options for queries, read from URI parameters or set through the factory
 * methods. Skip is clamped to at least 0 and Take to at least -1, with -1 as the default; OrderBy
 * is null when parsed without a value but an empty string when built through the skip/take
 * constructors.
 */
using System;
using NationalInstruments.Skyline.AssetPerformanceManagement.Http;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Core
{
    internal class PaginationQuery : BaseQuery
    {
        internal const int DefaultTake = -1;
        internal const int DefaultSkip = 0;
        internal const string DefaultOrderBy = null;
        internal const bool DefaultOrderByDescending = false;

        private int _skip = DefaultSkip;
        private int _take = DefaultTake;

        /// <summary>
        /// Shared instance with skip 0, take -1 and an empty OrderBy.
        /// </summary>
        public static readonly PaginationQuery EmptyQuery = new PaginationQuery(DefaultSkip, DefaultTake);

        /// <summary>
        /// The public parameterless constructor lets QueryCreator build this type through its new()
        /// constraint.
        /// </summary>
        public PaginationQuery()
        {
        }

        protected PaginationQuery(int skip, int take) : this(skip, take, string.Empty, false) { }

        private PaginationQuery(int skip, int take, string orderBy, bool orderByDescending)
        {
            Skip = skip;
            Take = take;
            OrderBy = orderBy;
            OrderByDescending = orderByDescending;
        }

        internal static PaginationQuery CreatePaginationQueryFilter(int skip, int take)
        {
            return new PaginationQuery(skip, take);
        }

        internal static PaginationQuery CreatePaginationQueryFilter(int skip, int take, string orderBy, bool orderByDescending)
        {
            return new PaginationQuery(skip, take, orderBy, orderByDescending);
        }

        public int Skip
        {
            get
            {
                return _skip;
            }
            protected set
            {
                // For example -3 becomes 0; any non-negative value is kept.
                _skip = value < 0 ? 0 : value;
            }
        }

        public int Take
        {
            get
            {
                return _take;
            }
            protected set
            {
                // Values below -1 collapse to -1, so -5 and -1 store the same value.
                _take = value < -1 ? -1 : value;
            }
        }

        public string OrderBy { get; protected set; }

        public bool OrderByDescending { get; protected set; }

        internal override void ParseFromUri(UriTemplateMatch uri)
        {
            base.ParseFromUri(uri);

            // Values go through the clamping setters, so a take=-7 parameter ends up as -1; a
            // non-numeric value makes the parser throw.
            Skip = Parser.GetValueOrDefault(AssetPerformanceManagementHttpConstants.SkipQueryParameter, DefaultSkip);
            Take = Parser.GetValueOrDefault(AssetPerformanceManagementHttpConstants.TakeQueryParameter, DefaultTake);
            OrderBy = Parser.GetValueOrDefault(AssetPerformanceManagementHttpConstants.OrderByQueryParameter, DefaultOrderBy);
            OrderByDescending = Parser.GetValueOrDefault(AssetPerformanceManagementHttpConstants.OrderByDescendingQueryParameter, DefaultOrderByDescending);
        }
    }
}
