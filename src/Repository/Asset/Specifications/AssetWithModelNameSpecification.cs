/*
 * Builds a LINQ expression that matches asset entries by model name using one of four text
 * operators. The constructor stores the name and operator, and ToExpression picks the lambda to
 * return. In memory, string Contains and Equals compare ordinally and are case-sensitive.
 */
using System;
using System.Linq.Expressions;
using NationalInstruments.Skyline.AssetPerformanceManagement.Core.Specifications;
using NationalInstruments.Skyline.AssetPerformanceManagement.Repository.Asset.Model;
using NationalInstruments.Skyline.SkylineMessageLibrary.AssetPerformanceManagementMessageObjects;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Repository.Asset.Specifications
{
    internal class AssetWithModelNameSpecification : Specification<AssetEntry>
    {
        private readonly string _modelName;
        private readonly QueryOperator _queryOperator;

        public AssetWithModelNameSpecification(string modelName, QueryOperator queryOperator)
        {
            _modelName = modelName;
            _queryOperator = queryOperator;
        }

        public override Expression<Func<AssetEntry, bool>> ToExpression()
        {
            switch (_queryOperator)
            {
                // An empty search name matches every non-null model name, since any string
                // contains "".
                case QueryOperator.Contains:
                    return asset => asset.ModelName.Contains(_modelName);
                case QueryOperator.DoesNotContain:
                    // A null or empty model name is excluded before Contains runs. For example,
                    // searching "4139" keeps "PXI-5000", drops "PXIe-4139" and drops "".
                    return asset => !string.IsNullOrEmpty(asset.ModelName) && !asset.ModelName.Contains(_modelName);
                case QueryOperator.Equals:
                    return asset => asset.ModelName.Equals(_modelName);
                case QueryOperator.DoesNotEqual:
                    // As with DoesNotContain, an empty or missing name never counts as differing.
                    return asset => !string.IsNullOrEmpty(asset.ModelName) && !asset.ModelName.Equals(_modelName);
                default:
                    // Any ordering operator reaches here and throws.
                    throw new ArgumentOutOfRangeException(_queryOperator.ToString());
            }
        }
    }
}
