/*
 * Turns a firmware version criterion and a comparison operator into an expression tree that tests
 * an AssetEntry. Because it returns an expression rather than a compiled delegate, the filter can
 * be combined through the Specification base or handed to a query provider. The constructor only
 * stores both values, and ToExpression builds a fresh predicate for the stored operator on each
 * call.
 */
using System;
using System.Linq.Expressions;
using NationalInstruments.Skyline.AssetPerformanceManagement.Core.Specifications;
using NationalInstruments.Skyline.AssetPerformanceManagement.Repository.Asset.Model;
using NationalInstruments.Skyline.SkylineMessageLibrary.AssetPerformanceManagementMessageObjects;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Repository.Asset.Specifications
{
    /// <summary>
    /// Specification to filter on firmware version
    /// </summary>
    internal class AssetWithFirmwareVersionSpecification : Specification<AssetEntry>
    {
        private readonly string _firmwareVersion;
        private readonly QueryOperator _queryOperator;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="firmwareVersion">firmware version to be set as criteria</param>
        /// <param name="queryOperator">Query operator for firmware version</param>
        public AssetWithFirmwareVersionSpecification(string firmwareVersion, QueryOperator queryOperator)
        {
            _firmwareVersion = firmwareVersion;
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
            // Each branch returns a lambda that reads the readonly field, so the criterion stays
            // fixed for the life of the instance.
            switch (_queryOperator)
            {
                case QueryOperator.Contains:
                    return asset => asset.FirmwareVersion.Contains(_firmwareVersion);
                case QueryOperator.DoesNotContain:
                    // The negated operators first require a non-empty version, so assets with no
                    // firmware version are left out rather than matched. For example, with
                    // criterion "2", an empty version gives false here while "1.0" gives true.
                    return asset => !string.IsNullOrEmpty(asset.FirmwareVersion) && !asset.FirmwareVersion.Contains(_firmwareVersion);
                case QueryOperator.Equals:
                    return asset => asset.FirmwareVersion.Equals(_firmwareVersion);
                case QueryOperator.DoesNotEqual:
                    return asset => !string.IsNullOrEmpty(asset.FirmwareVersion) && !asset.FirmwareVersion.Equals(_firmwareVersion);
                default:
                    // Any operator other than these four throws, and the operator's name is passed
                    // as the exception's parameter name.
                    throw new ArgumentOutOfRangeException(_queryOperator.ToString());
            }
        }
    }
}
