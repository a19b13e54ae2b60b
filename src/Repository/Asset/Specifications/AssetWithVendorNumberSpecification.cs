/*
 * Builds a predicate comparing an asset's vendor number with the number given to the constructor,
 * choosing one comparison per operator when ToExpression runs. The returned expression tree reads
 * the readonly fields, so its result depends only on the constructor arguments.
 */
using System;
using System.Linq.Expressions;
using NationalInstruments.Skyline.AssetPerformanceManagement.Core.Specifications;
using NationalInstruments.Skyline.AssetPerformanceManagement.Repository.Asset.Model;
using NationalInstruments.Skyline.SkylineMessageLibrary.AssetPerformanceManagementMessageObjects;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Repository.Asset.Specifications
{
    /// <summary>
    /// Builds a filter on vendor number. It supports equality and ordering operators but not
    /// Contains or DoesNotContain, which fall to the default case and throw.
    /// </summary>
    class AssetWithVendorNumberSpecification : Specification<AssetEntry>
    {
        /// <summary>
        /// This is held as a long and is used in two ways below: the equality cases compare against
        /// it converted to uint, and the ordering cases use the long value directly.
        /// </summary>
        private readonly long _vendorNumber;
        private readonly QueryOperator _queryOperator;

        public AssetWithVendorNumberSpecification(long vendorNumber, QueryOperator queryOperator)
        {
            _vendorNumber = vendorNumber;
            _queryOperator = queryOperator;
        }

        public override Expression<Func<AssetEntry, bool>> ToExpression()
        {
            switch (_queryOperator)
            {
                case QueryOperator.Equals:
                    return asset => asset.VendorNumber.Equals((uint)_vendorNumber);
                case QueryOperator.DoesNotEqual:
                    return asset => !asset.VendorNumber.Equals((uint)_vendorNumber);
                case QueryOperator.GreaterThan:
                    // The ordering bounds are exclusive for GreaterThan and LessThan. For example,
                    // with 4243, GreaterThan matches 4244 and above, while GreaterThanOrEqual also
                    // matches 4243.
                    return asset => asset.VendorNumber > _vendorNumber;
                case QueryOperator.GreaterThanOrEqual:
                    return asset => asset.VendorNumber >= _vendorNumber;
                case QueryOperator.LessThan:
                    return asset => asset.VendorNumber < _vendorNumber;
                case QueryOperator.LessThanOrEqual:
                    return asset => asset.VendorNumber <= _vendorNumber;
                default:
                    // The operator name is passed as the exception's parameter name.
                    throw new ArgumentOutOfRangeException(_queryOperator.ToString());
            }
        }
    }
}
