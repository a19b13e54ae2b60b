using System;
using System.Linq.Expressions;
using NationalInstruments.Skyline.AssetPerformanceManagement.Core.Specifications;
using NationalInstruments.Skyline.AssetPerformanceManagement.Repository.Asset.Model;
using NationalInstruments.Skyline.SkylineMessageLibrary.AssetPerformanceManagementMessageObjects;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Repository.Asset.Specifications
{
    /// <summary>
    /// Builds a filter on vendor name. Equality uses == and != here, while the other string
    /// specifications call Equals.
    /// </summary>
    class AssetWithVendorNameSpecification : Specification<AssetEntry>
    {
        private readonly string _vendorName;
        private readonly QueryOperator _queryOperator;

        public AssetWithVendorNameSpecification(string vendorName, QueryOperator queryOperator)
        {
            _vendorName = vendorName;
            _queryOperator = queryOperator;
        }

        public override Expression<Func<AssetEntry, bool>> ToExpression()
        {
            switch (_queryOperator)
            {
                case QueryOperator.Contains:
                    return asset => asset.VendorName.Contains(_vendorName);
                case QueryOperator.DoesNotContain:
                    // An asset with a null or empty vendor name is left out of DoesNotContain results
                    // instead of being treated as not containing the value.
                    return asset => !string.IsNullOrEmpty(asset.VendorName) && !asset.VendorName.Contains(_vendorName);
                case QueryOperator.Equals:
                    return asset => asset.VendorName == _vendorName;
                case QueryOperator.DoesNotEqual:
                    // The same guard as DoesNotContain: assets without a vendor name never satisfy
                    // DoesNotEqual.
                    return asset => !string.IsNullOrEmpty(asset.VendorName) && asset.VendorName != _vendorName;
                default:
                    throw new ArgumentOutOfRangeException(_queryOperator.ToString());
            }
        }
    }
}
