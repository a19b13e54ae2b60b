/*
 * Parameterless specification matching assets whose nullable SupportsExternalCalibration is true;
 * an unset flag compares unequal to true and is excluded.
 */
using System;
using System.Linq.Expressions;
using NationalInstruments.Skyline.AssetPerformanceManagement.Core.Specifications;
using NationalInstruments.Skyline.AssetPerformanceManagement.Repository.Asset.Model;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Repository.Asset.Specifications
{
    internal class AssetSupportingExternalCalibrationSpecification : Specification<AssetEntry>
    {
        public override Expression<Func<AssetEntry, bool>> ToExpression()
        {
            return asset => asset.SupportsExternalCalibration == true;
        }
    }
}
