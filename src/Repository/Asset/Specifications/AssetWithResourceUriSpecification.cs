/*
 * Builds a LINQ expression that keeps asset entries whose location resource URI exactly equals a
 * stored value, with no operator choice.
 */
using System;
using System.Linq.Expressions;
using NationalInstruments.Skyline.AssetPerformanceManagement.Core.Specifications;
using NationalInstruments.Skyline.AssetPerformanceManagement.Repository.Asset.Model;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Repository.Asset.Specifications
{
    internal class AssetWithResourceUriSpecification : Specification<AssetEntry>
    {
        private readonly string _resourceUri;

        public AssetWithResourceUriSpecification(string resourceUri)
        {
            _resourceUri = resourceUri;
        }

        public override Expression<Func<AssetEntry, bool>> ToExpression()
        {
            // For strings, == is an ordinal, case-sensitive match.
            return asset => asset.Location.ResourceUri == _resourceUri;
        }
    }
}
