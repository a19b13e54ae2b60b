/*
 * Builds a predicate on an asset's location minion id for one of four string operators, which is
 * chosen when ToExpression runs. The result is an expression tree whose lambdas read the readonly
 * fields set in the constructor.
 */
using System;
using System.Linq.Expressions;
using NationalInstruments.Skyline.AssetPerformanceManagement.Core.Specifications;
using NationalInstruments.Skyline.AssetPerformanceManagement.Repository.Asset.Model;
using NationalInstruments.Skyline.SkylineMessageLibrary.AssetPerformanceManagementMessageObjects;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Repository.Asset.Specifications
{
    class AssetWithMinionIdSpecification : Specification<AssetEntry>
    {
        private readonly string _minionId;
        private readonly QueryOperator _queryOperator;

        public AssetWithMinionIdSpecification(string minionId, QueryOperator queryOperator)
        {
            _minionId = minionId;
            _queryOperator = queryOperator;
        }

        public override Expression<Func<AssetEntry, bool>> ToExpression()
        {
            switch (_queryOperator)
            {
                case QueryOperator.Contains:
                    // When the expression is compiled and run in memory, string.Contains and
                    // string.Equals compare ordinally and are case-sensitive.
                    return asset => asset.Location.MinionId.Contains(_minionId);
                case QueryOperator.DoesNotContain:
                    // An empty or null minion id fails this guard, so those assets are left out of
                    // DoesNotContain results.
                    return asset => !string.IsNullOrEmpty(asset.Location.MinionId) && !asset.Location.MinionId.Contains(_minionId);
                case QueryOperator.Equals:
                    return asset => asset.Location.MinionId.Equals(_minionId);
                case QueryOperator.DoesNotEqual:
                    // The same exclusion applies to DoesNotEqual: only assets with a minion id can be
                    // unequal.
                    return asset => !string.IsNullOrEmpty(asset.Location.MinionId) && !asset.Location.MinionId.Equals(_minionId);
                default:
                    // The operator's name becomes the exception's parameter name, so an operator
                    // such as GreaterThan ends up here.
                    throw new ArgumentOutOfRangeException(_queryOperator.ToString());
            }
        }
    }
}
