/*
 * Builds a filter expression that checks whether an asset entry's presence status, reached through
 * its location and asset state, equals or differs from a fixed status. The status and operator are
 * stored at construction, and ToExpression turns them into a lambda over AssetEntry. Any operator
 * other than Equals and DoesNotEqual throws when the expression is requested.
 */
using System;
using System.Linq.Expressions;
using NationalInstruments.Skyline.AssetPerformanceManagement.Core.Specifications;
using NationalInstruments.Skyline.AssetPerformanceManagement.Repository.Asset.Model;
using NationalInstruments.Skyline.SkylineMessageLibrary.AssetPerformanceManagementMessageObjects;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Repository.Asset.Specifications
{
    internal class AssetWithPresenceSpecification : Specification<AssetEntry>
    {
        private readonly AssetPresenceStatus _assetPresence;
        private readonly QueryOperator _queryOperator;
 
        public AssetWithPresenceSpecification(AssetPresenceStatus assetPresence, QueryOperator queryOperator)
        {
            _assetPresence = assetPresence;
            _queryOperator = queryOperator;
        }

        /// <inheritdoc/>
        public override Expression<Func<AssetEntry, bool>> ToExpression()
        {
            // Ordering and text operators have no meaning for a status here, so only equality and
            // inequality are mapped.
            switch (_queryOperator)
            {
                case QueryOperator.Equals:
                    // Both sides are cast to int, so the comparison is on underlying numeric
                    // values rather than on the enum types themselves.
                    return asset => (int)asset.Location.AssetState.AssetPresence == (int)_assetPresence;
                case QueryOperator.DoesNotEqual:
                    return asset => (int)asset.Location.AssetState.AssetPresence != (int)_assetPresence;
                default:
                    throw new ArgumentOutOfRangeException(_queryOperator.ToString());
            }
        }
    }
}
