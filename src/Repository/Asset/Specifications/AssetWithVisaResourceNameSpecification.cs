/*
 * Builds a predicate on an asset's VISA resource name for Contains, DoesNotContain, Equals or
 * DoesNotEqual, picked by the operator given to the constructor. Any other operator throws
 * ArgumentOutOfRangeException. The expression tree captures the two readonly fields.
 */
using System;
using System.Linq.Expressions;
using NationalInstruments.Skyline.AssetPerformanceManagement.Core.Specifications;
using NationalInstruments.Skyline.AssetPerformanceManagement.Repository.Asset.Model;
using NationalInstruments.Skyline.SkylineMessageLibrary.AssetPerformanceManagementMessageObjects;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Repository.Asset.Specifications
{
    class AssetWithVisaResourceNameSpecification : Specification<AssetEntry>
    {
        private readonly string _visaResourceName;
        private readonly QueryOperator _queryOperator;

        public AssetWithVisaResourceNameSpecification(string visaResourceName, QueryOperator queryOperator)
        {
            _visaResourceName = visaResourceName;
            _queryOperator = queryOperator;
        }

        public override Expression<Func<AssetEntry, bool>> ToExpression()
        {
            switch (_queryOperator)
            {
                case QueryOperator.Contains:
                    // When run in memory, string.Contains is an ordinal, case-sensitive substring
                    // test. For example, a search for "PXI1" matches "PXI1Slot2" but not
                    // "pxi1Slot2".
                    return asset => asset.VisaResourceName.Contains(_visaResourceName);
                case QueryOperator.DoesNotContain:
                    // Assets with a null or empty VISA resource name are excluded from DoesNotContain
                    // instead of matching it.
                    return asset => !string.IsNullOrEmpty(asset.VisaResourceName) && !asset.VisaResourceName.Contains(_visaResourceName);
                case QueryOperator.Equals:
                    // Equals needs an exact, case-sensitive match of the whole name.
                    return asset => asset.VisaResourceName.Equals(_visaResourceName);
                case QueryOperator.DoesNotEqual:
                    // The guard applies to DoesNotEqual as well, so only assets that have a name can
                    // be reported as different.
                    return asset => !string.IsNullOrEmpty(asset.VisaResourceName) && !asset.VisaResourceName.Equals(_visaResourceName);
                default:
                    // The operator's name becomes the exception's parameter name, so ordering
                    // operators such as LessThan end up here.
                    throw new ArgumentOutOfRangeException(_queryOperator.ToString());
            }
        }
    }
}
