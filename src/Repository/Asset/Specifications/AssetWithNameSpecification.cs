/*
 * Builds a filter expression that matches an asset entry's name against a fixed string with one of
 * four text operators. The name and operator are stored at construction, and ToExpression maps the
 * operator to a lambda over AssetEntry. The negative operators also demand a non-empty name, so
 * they and their positive forms do not split all assets between them.
 */
using System;
using System.Linq.Expressions;
using NationalInstruments.Skyline.AssetPerformanceManagement.Core.Specifications;
using NationalInstruments.Skyline.AssetPerformanceManagement.Repository.Asset.Model;
using NationalInstruments.Skyline.SkylineMessageLibrary.AssetPerformanceManagementMessageObjects;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Repository.Asset.Specifications
{
    /// <summary>
    /// Asset with asset name specification with all available <see cref="QueryOperator"/>.
    /// </summary>
    internal class AssetWithNameSpecification : Specification<AssetEntry>
    {
        private readonly string _assetName;
        private readonly QueryOperator _queryOperator;

        /// <summary>
        /// Initializes a new instance of asset name specification.
        /// </summary>
        /// <param name="assetName">Asset name to query for.</param>
        /// <param name="queryOperator">Query operator to be applied.</param>
        public AssetWithNameSpecification(string assetName, QueryOperator queryOperator)
        {
            _assetName = assetName;
            _queryOperator = queryOperator;
        }

        /// <summary>
        /// Operators outside Contains, DoesNotContain, Equals and DoesNotEqual, such as LessThan,
        /// throw when the expression is requested.
        /// </summary>
        public override Expression<Func<AssetEntry, bool>> ToExpression()
        {
            switch (_queryOperator)
            {
                case QueryOperator.Contains:
                    // When run in memory, string.Contains is a case-sensitive ordinal match, so
                    // "pump" does not match a name of "Main Pump".
                    return asset => asset.AssetName.Contains(_assetName);
                case QueryOperator.DoesNotContain:
                    // An asset with a null or empty name is excluded here, even though it does not
                    // contain the search text.
                    return asset => !String.IsNullOrEmpty(asset.AssetName) && !asset.AssetName.Contains(_assetName);
                case QueryOperator.Equals:
                    return asset => asset.AssetName.Equals(_assetName);
                case QueryOperator.DoesNotEqual:
                    // As with DoesNotContain, a null or empty name never matches: an empty name
                    // filtered with DoesNotEqual "Pump" yields false.
                    return asset => !String.IsNullOrEmpty(asset.AssetName) && !asset.AssetName.Equals(_assetName);
                default:
                    throw new ArgumentOutOfRangeException(_queryOperator.ToString());
            }
        }
    }
}
