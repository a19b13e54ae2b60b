/*
 * Gives a filter on asset entries that compares each asset's last self-calibration date with a
 * date set at construction, using one of six QueryOperator comparisons. The filter is returned as
 * an expression tree, which the caller can compile or pass to a LINQ provider.
 */
using System;
using System.Linq.Expressions;
using NationalInstruments.Skyline.AssetPerformanceManagement.Core.Specifications;
using NationalInstruments.Skyline.AssetPerformanceManagement.Repository.Asset.Model;
using NationalInstruments.Skyline.SkylineMessageLibrary.AssetPerformanceManagementMessageObjects;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Repository.Asset.Specifications
{
    /// <summary>
    /// Filters asset records by the date of their last self-calibration using one of six comparison operators.
    /// </summary>
    internal class AssetWithLastSelfCalibrationDateSpecification : Specification<AssetEntry>
    {
        /// <summary>
        /// Both fields are read-only, so one instance always yields the same comparison.
        /// </summary>
        private readonly DateTime _lastSelfCalibrationDate;
        private readonly QueryOperator _queryOperator;

        public AssetWithLastSelfCalibrationDateSpecification(DateTime lastSelfCalibrationDate, QueryOperator queryOperator)
        {
            _lastSelfCalibrationDate = lastSelfCalibrationDate;
            _queryOperator = queryOperator;
        }

        /// <summary>
        /// A new expression is built on each call, with the operator chosen here rather than inside
        /// the lambda.
        /// </summary>
        public override Expression<Func<AssetEntry, bool>> ToExpression()
        {
            switch (_queryOperator)
            {
                case QueryOperator.Equals:
                    // Matches only when the ticks are equal; Kind is not compared.
                    return asset => asset.SelfCalibration.CalibrationDate.Equals(_lastSelfCalibrationDate);
                case QueryOperator.DoesNotEqual:
                    // The exact complement of Equals: an asset one second off the stored date
                    // matches here.
                    return asset => !asset.SelfCalibration.CalibrationDate.Equals(_lastSelfCalibrationDate);
                case QueryOperator.GreaterThan:
                    return asset => asset.SelfCalibration.CalibrationDate > _lastSelfCalibrationDate;
                // Inclusive: an asset whose self-calibration date equals the stored date matches,
                // as do later ones.
                case QueryOperator.GreaterThanOrEqual:
                    return asset => asset.SelfCalibration.CalibrationDate >= _lastSelfCalibrationDate;
                case QueryOperator.LessThan:
                    return asset => asset.SelfCalibration.CalibrationDate < _lastSelfCalibrationDate;
                // Inclusive on the upper bound, unlike LessThan above.
                case QueryOperator.LessThanOrEqual:
                    return asset => asset.SelfCalibration.CalibrationDate <= _lastSelfCalibrationDate;
                default:
                    // Operators outside the six above are rejected when the expression is built,
                    // not when it is evaluated.
                    throw new ArgumentOutOfRangeException(_queryOperator.ToString());
            }
        }
    }
}
