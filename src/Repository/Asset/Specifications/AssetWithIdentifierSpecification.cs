/*
 * Selects assets whose AssetIdentifier equals, by plain == comparison, the identifier fixed at
 * construction. Unlike the other asset specifications, it takes no operator and its ToExpression
 * never throws.
 */
using System;
using System.Linq.Expressions;
using NationalInstruments.Skyline.AssetPerformanceManagement.Core.Specifications;
using NationalInstruments.Skyline.AssetPerformanceManagement.Repository.Asset.Model;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Repository.Asset.Specifications
{
    internal class AssetWithIdentifierSpecification : Specification<AssetEntry>
    {
        private readonly string _assetIdentifier;

        public AssetWithIdentifierSpecification(string assetIdentifier)
        {
            _assetIdentifier = assetIdentifier;
        }

        public override Expression<Func<AssetEntry, bool>> ToExpression()
        {
            // The expression reads the readonly field, so the value compared is always the one
            // passed to the constructor.
            return asset => asset.AssetIdentifier == _assetIdentifier;
        }
    }
}
