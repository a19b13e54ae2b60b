/*
 * Builds a filter expression that compares an asset entry's model number with a fixed number using
 * the chosen query operator. The number and operator are stored at construction, and ToExpression
 * turns them into a lambda over AssetEntry. Only the six comparison operators are supported, so
 * text operators such as Contains are rejected when the expression is requested, not when the
 * object is built.
 */
using System;
using System.Linq.Expressions;
using NationalInstruments.Skyline.AssetPerformanceManagement.Core.Specifications;
using NationalInstruments.Skyline.AssetPerformanceManagement.Repository.Asset.Model;
using NationalInstruments.Skyline.SkylineMessageLibrary.AssetPerformanceManagementMessageObjects;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Repository.Asset.Specifications
{
    internal class AssetWithModelNumberSpecification : Specification<AssetEntry>
    {
        private readonly long _modelNumber;
        private readonly QueryOperator _queryOperator;
 
        public AssetWithModelNumberSpecification(long modelNumber, QueryOperator queryOperator)
        {
            _modelNumber = modelNumber;
            _queryOperator = queryOperator;
        }

        /// <summary>
        /// Picks one comparison lambda from the stored operator. For example, GreaterThanOrEqual
        /// with 100 keeps model numbers 100 and 250 and drops 99.
        /// </summary>
        public override Expression<Func<AssetEntry, bool>> ToExpression()
        {
            switch (_queryOperator)
            {
                case QueryOperator.Equals:
                    // The lambda reads the field through the instance it was built from, so the
                    // value is the one fixed in the constructor.
                    return asset => asset.ModelNumber == _modelNumber;
                case QueryOperator.DoesNotEqual:
                    return asset => asset.ModelNumber != _modelNumber;
                case QueryOperator.LessThan:
                    return asset => asset.ModelNumber < _modelNumber;
                case QueryOperator.GreaterThan:
                    return asset => asset.ModelNumber > _modelNumber;
                case QueryOperator.LessThanOrEqual:
                    return asset => asset.ModelNumber <= _modelNumber;
                case QueryOperator.GreaterThanOrEqual:
                    return asset => asset.ModelNumber >= _modelNumber;
                // Any other operator, including Contains and DoesNotContain, throws here, with the
                // operator's name as the parameter name.
                default:
                    throw new ArgumentOutOfRangeException(_queryOperator.ToString());
            }
        }
    }
}
