/*
 * Builds the filter expression for an asset's nullable SupportsSelfCalibration flag compared with
 * a boolean set at construction, accepting only Equals and DoesNotEqual.
 */
using System;
using System.Linq.Expressions;
using NationalInstruments.Skyline.AssetPerformanceManagement.Core.Specifications;
using NationalInstruments.Skyline.AssetPerformanceManagement.Repository.Asset.Model;
using NationalInstruments.Skyline.SkylineMessageLibrary.AssetPerformanceManagementMessageObjects;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Repository.Asset.Specifications
{
    internal class AssetWithSupportsSelfCalibrationSpecification : Specification<AssetEntry>
    {
        private readonly bool _supportsSelfCalibration;
        private readonly QueryOperator _queryOperator;

        public AssetWithSupportsSelfCalibrationSpecification(bool supportsSelfCalibration, QueryOperator queryOperator)
        {
            _supportsSelfCalibration = supportsSelfCalibration;
            _queryOperator = queryOperator;
        }

        public override Expression<Func<AssetEntry, bool>> ToExpression()
        {
            switch (_queryOperator)
            {
                case QueryOperator.Equals:
                    // HasValue is tested before Value, so unset flags are read safely and never
                    // count as a match. Equals false therefore returns only assets explicitly set
                    // to false, not unset ones.
                    return asset =>
                        asset.SupportsSelfCalibration.HasValue &&
                        asset.SupportsSelfCalibration.Value == _supportsSelfCalibration;
                // DoesNotEqual also matches assets with no value, so Equals and DoesNotEqual
                // together cover every asset; for example DoesNotEqual true returns both false and unset.
                case QueryOperator.DoesNotEqual:
                    return asset =>
                        !asset.SupportsSelfCalibration.HasValue ||
                        asset.SupportsSelfCalibration.Value != _supportsSelfCalibration;
                default:
                    // Ordering or string operators such as GreaterThan or Contains reach this
                    // branch and throw when ToExpression is called.
                    throw new ArgumentOutOfRangeException(_queryOperator.ToString());
            }
        }
    }
}
