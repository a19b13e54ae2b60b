/*
 * Filters assets on their nullable SupportsExternalCalibration flag against a boolean fixed at
 * construction. Equals and DoesNotEqual are the only accepted operators; any other makes
 * ToExpression throw ArgumentOutOfRangeException.
 */
using System;
using System.Linq.Expressions;
using NationalInstruments.Skyline.AssetPerformanceManagement.Core.Specifications;
using NationalInstruments.Skyline.AssetPerformanceManagement.Repository.Asset.Model;
using NationalInstruments.Skyline.SkylineMessageLibrary.AssetPerformanceManagementMessageObjects;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Repository.Asset.Specifications
{
    internal class AssetWithSupportsExternalCalibrationSpecification : Specification<AssetEntry>
    {
        private readonly bool _supportsExternalCalibration;
        private readonly QueryOperator _queryOperator;

        public AssetWithSupportsExternalCalibrationSpecification(bool supportsExternalCalibration, QueryOperator queryOperator)
        {
            _supportsExternalCalibration = supportsExternalCalibration;
            _queryOperator = queryOperator;
        }

        public override Expression<Func<AssetEntry, bool>> ToExpression()
        {
            switch (_queryOperator)
            {
                case QueryOperator.Equals:
                    // Equals checks HasValue before reading Value, so an asset with no recorded
                    // flag matches neither Equals true nor Equals false. Equals true returns only
                    // assets explicitly set to true.
                    return asset =>
                        asset.SupportsExternalCalibration.HasValue &&
                        asset.SupportsExternalCalibration.Value == _supportsExternalCalibration;
                // DoesNotEqual also matches assets with no value, so Equals and DoesNotEqual
                // together cover every asset; for example DoesNotEqual false returns both true and unset.
                case QueryOperator.DoesNotEqual:
                    return asset =>
                        !asset.SupportsExternalCalibration.HasValue ||
                        asset.SupportsExternalCalibration.Value != _supportsExternalCalibration;
                default:
                    // The throw happens when the expression is built, after the factory has
                    // already accepted the query.
                    throw new ArgumentOutOfRangeException(_queryOperator.ToString());
            }
        }
    }
}
