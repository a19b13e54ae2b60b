using System;
using System.Linq.Expressions;
using NationalInstruments.Skyline.AssetPerformanceManagement.Core.Specifications;
using NationalInstruments.Skyline.AssetPerformanceManagement.Repository.Asset.Model;
using NationalInstruments.Skyline.SkylineMessageLibrary.AssetPerformanceManagementMessageObjects;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Repository.Asset.Specifications
{
    /// <summary>
    /// Builds a filter on the asset's location system name for the given operator. The negated
    /// operators exclude assets whose system name is null or empty.
    /// </summary>
    class AssetWithSystemNameSpecification : Specification<AssetEntry>
    {
        private readonly string _systemName;
        private readonly QueryOperator _queryOperator;

        public AssetWithSystemNameSpecification(string systemName, QueryOperator queryOperator)
        {
            _systemName = systemName;
            _queryOperator = queryOperator;
        }

        public override Expression<Func<AssetEntry, bool>> ToExpression()
        {
            switch (_queryOperator)
            {
                case QueryOperator.Contains:
                    return asset => asset.Location.SystemName.Contains(_systemName);
                case QueryOperator.DoesNotContain:
                    // The null-or-empty guard comes first, so an asset with no system name never
                    // matches DoesNotContain, even though it contains nothing.
                    return asset => !string.IsNullOrEmpty(asset.Location.SystemName) && !asset.Location.SystemName.Contains(_systemName);
                case QueryOperator.Equals:
                    return asset => asset.Location.SystemName.Equals(_systemName);
                case QueryOperator.DoesNotEqual:
                    // As with DoesNotContain, an asset without a system name is excluded here instead
                    // of counting as unequal.
                    return asset => !string.IsNullOrEmpty(asset.Location.SystemName) && !asset.Location.SystemName.Equals(_systemName);
                default:
                    throw new ArgumentOutOfRangeException(_queryOperator.ToString());
            }
        }
    }
}
