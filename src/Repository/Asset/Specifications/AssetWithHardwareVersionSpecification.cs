/*
 * Builds a hardware version filter over AssetEntry as an expression tree, choosing among four
 * string tests by the stored operator. It works the same way as the firmware version specification
 * but reads HardwareVersion. Both values are set once in the constructor, and each call to
 * ToExpression produces a new predicate.
 */
using System;
using System.Linq.Expressions;
using NationalInstruments.Skyline.AssetPerformanceManagement.Core.Specifications;
using NationalInstruments.Skyline.AssetPerformanceManagement.Repository.Asset.Model;
using NationalInstruments.Skyline.SkylineMessageLibrary.AssetPerformanceManagementMessageObjects;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Repository.Asset.Specifications
{
    /// <summary>
    /// Specification to filter on hardware version
    /// </summary>
    internal class AssetWithHardwareVersionSpecification : Specification<AssetEntry>
    {
        private readonly string _hardwareVersion;
        private readonly QueryOperator _queryOperator;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="hardwareVersion">hardware version to be set as criteria</param>
        /// <param name="queryOperator">Query operator for hardware version</param>
        public AssetWithHardwareVersionSpecification(string hardwareVersion, QueryOperator queryOperator)
        {
            _hardwareVersion = hardwareVersion;
            _queryOperator = queryOperator;
        }

        /// <summary>
        /// Converts the specification to an <see cref="T:System.Linq.Expressions.Expression`1"></see>.
        /// </summary>
        /// <returns>
        /// A <see cref="T:System.Linq.Expressions.Expression`1"></see> representing this
        /// specification.
        /// </returns>
        public override Expression<Func<AssetEntry, bool>> ToExpression()
        {
            switch (_queryOperator)
            {
                case QueryOperator.Contains:
                    // With criterion "B2", a version "revB2" matches. In memory, string.Contains
                    // is ordinal and case-sensitive, so "revb2" would not match.
                    return asset => asset.HardwareVersion.Contains(_hardwareVersion);
                case QueryOperator.DoesNotContain:
                    return asset => !string.IsNullOrEmpty(asset.HardwareVersion) && !asset.HardwareVersion.Contains(_hardwareVersion);
                case QueryOperator.Equals:
                    return asset => asset.HardwareVersion.Equals(_hardwareVersion);
                case QueryOperator.DoesNotEqual:
                    // Null or empty versions never pass this filter, even though they differ from
                    // any non-empty criterion. Thus "A1" passes against criterion "A2", but ""
                    // does not.
                    return asset => !string.IsNullOrEmpty(asset.HardwareVersion) && !asset.HardwareVersion.Equals(_hardwareVersion);
                default:
                    // An unhandled operator value fails as soon as the expression is requested,
                    // before any query runs.
                    throw new ArgumentOutOfRangeException(_queryOperator.ToString());
            }
        }
    }
}
