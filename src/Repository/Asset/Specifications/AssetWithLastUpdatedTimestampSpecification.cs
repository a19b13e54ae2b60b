/*
 * Builds a LINQ expression that keeps asset entries whose last-updated date compares in a chosen
 * way with one fixed timestamp. The constructor stores the timestamp and operator, and
 * ToExpression switches on the operator to return a matching lambda. The lambda reads the stored
 * field, so each call yields the same filter.
 */
using System;
using System.Linq.Expressions;
using NationalInstruments.Skyline.AssetPerformanceManagement.Core.Specifications;
using NationalInstruments.Skyline.AssetPerformanceManagement.Repository.Asset.Model;
using NationalInstruments.Skyline.SkylineMessageLibrary.AssetPerformanceManagementMessageObjects;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Repository.Asset.Specifications
{
    internal class AssetWithLastUpdatedTimestampSpecification : Specification<AssetEntry>
    {
        private readonly DateTime _lastUpdatedTimestamp;
        private readonly QueryOperator _queryOperator;

        public AssetWithLastUpdatedTimestampSpecification(DateTime lastUpdatedTimestamp, QueryOperator queryOperator)
        {
            _lastUpdatedTimestamp = lastUpdatedTimestamp;
            _queryOperator = queryOperator;
        }

        public override Expression<Func<AssetEntry, bool>> ToExpression()
        {
            // Only the six equality and ordering operators are handled. In memory, DateTime
            // comparison uses ticks alone and ignores Kind, so a UTC and a local value with equal
            // ticks match.
            switch (_queryOperator)
            {
                case QueryOperator.Equals:
                    return asset => asset.LastUpdatedDate.Equals(_lastUpdatedTimestamp);
                case QueryOperator.DoesNotEqual:
                    return asset => !asset.LastUpdatedDate.Equals(_lastUpdatedTimestamp);
                case QueryOperator.GreaterThan:
                    return asset => asset.LastUpdatedDate > _lastUpdatedTimestamp;
                case QueryOperator.GreaterThanOrEqual:
                    return asset => asset.LastUpdatedDate >= _lastUpdatedTimestamp;
                case QueryOperator.LessThan:
                    return asset => asset.LastUpdatedDate < _lastUpdatedTimestamp;
                case QueryOperator.LessThanOrEqual:
                    return asset => asset.LastUpdatedDate <= _lastUpdatedTimestamp;
                default:
                    // Text operators such as Contains land here. The operator's name is passed as
                    // the exception's parameter name, not as its message.
                    throw new ArgumentOutOfRangeException(_queryOperator.ToString());
            }
        }
    }
}
