using System;
using System.Linq.Expressions;
using NationalInstruments.Skyline.AssetPerformanceManagement.Core.Specifications;
using NationalInstruments.Skyline.AssetPerformanceManagement.Repository.Asset.Model;
using NationalInstruments.Skyline.SkylineMessageLibrary.AssetPerformanceManagementMessageObjects;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Repository.Asset.Specifications
{
    /// <summary>
    /// Compares an asset's connection state with one value; only Equals and DoesNotEqual are supported
    /// and any other operator throws when the expression is built.
    /// </summary>
    internal class AssetWithSystemConnectionSpecification : Specification<AssetEntry>
    {
        private readonly SystemConnectionState _systemConnection;
        private readonly QueryOperator _queryOperator;

        public AssetWithSystemConnectionSpecification(SystemConnectionState systemConnection, QueryOperator queryOperator)
        {
            _systemConnection = systemConnection;
            _queryOperator = queryOperator;
        }

        public override Expression<Func<AssetEntry, bool>> ToExpression()
        {
            switch (_queryOperator)
            {
                case QueryOperator.Equals:
                    return asset => (int)asset.Location.AssetState.SystemConnection == (int)_systemConnection;
                case QueryOperator.DoesNotEqual:
                    // Unlike the active-state condition, DoesNotEqual here excludes only the one given
                    // state, so DoesNotEqual Connected still matches LimitedConnection.
                    return asset => (int)asset.Location.AssetState.SystemConnection != (int)_systemConnection;
                default:
                    throw new ArgumentOutOfRangeException(_queryOperator.ToString());
            }
        }
    }
}
