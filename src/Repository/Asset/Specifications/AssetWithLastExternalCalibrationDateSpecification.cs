/*
 * Builds a filter on asset entries that compares the date of the last external calibration against
 * one fixed date, using the chosen QueryOperator. The result is an expression tree rather than a
 * compiled delegate, so whatever consumes the specification can compile it or hand it to a LINQ
 * provider. Both the date and the operator are fixed at construction.
 */
using System;
using System.Linq.Expressions;
using NationalInstruments.Skyline.AssetPerformanceManagement.Core.Specifications;
using NationalInstruments.Skyline.AssetPerformanceManagement.Repository.Asset.Model;
using NationalInstruments.Skyline.SkylineMessageLibrary.AssetPerformanceManagementMessageObjects;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Repository.Asset.Specifications
{
    /// <summary>
    /// Filters asset records by the date of their last external calibration using one of six comparison operators.
    /// </summary>
    internal class AssetWithLastExternalCalibrationDateSpecification : Specification<AssetEntry>
    {
        /// <summary>
        /// DateTime comparisons use ticks only and ignore Kind, so a UTC date and a local date with
        /// the same clock reading compare equal.
        /// </summary>
        private readonly DateTime _lastExternalCalibrationDate;
        private readonly QueryOperator _queryOperator;

        public AssetWithLastExternalCalibrationDateSpecification(DateTime lastExternalCalibrationDate, QueryOperator queryOperator)
        {
            _lastExternalCalibrationDate = lastExternalCalibrationDate;
            _queryOperator = queryOperator;
        }

        /// <summary>
        /// The lambdas capture this instance's fields, so the tree carries the stored date and not
        /// a copy made at call time.
        /// </summary>
        public override Expression<Func<AssetEntry, bool>> ToExpression()
        {
            switch (_queryOperator)
            {
                case QueryOperator.Equals:
                    // Requires an exact tick match, so an asset calibrated on the same day but at
                    // another time does not match.
                    return asset => asset.ExternalCalibration.CalibrationDate.Equals(_lastExternalCalibrationDate);
                case QueryOperator.DoesNotEqual:
                    return asset => !asset.ExternalCalibration.CalibrationDate.Equals(_lastExternalCalibrationDate);
                case QueryOperator.GreaterThan:
                    // Strict: an asset calibrated exactly on the stored date matches
                    // GreaterThanOrEqual but not GreaterThan.
                    return asset => asset.ExternalCalibration.CalibrationDate > _lastExternalCalibrationDate;
                case QueryOperator.GreaterThanOrEqual:
                    return asset => asset.ExternalCalibration.CalibrationDate >= _lastExternalCalibrationDate;
                case QueryOperator.LessThan:
                    return asset => asset.ExternalCalibration.CalibrationDate < _lastExternalCalibrationDate;
                case QueryOperator.LessThanOrEqual:
                    return asset => asset.ExternalCalibration.CalibrationDate <= _lastExternalCalibrationDate;
                default:
                    // Any other operator value, including an undefined cast, throws; the
                    // operator's name becomes the exception's parameter name.
                    throw new ArgumentOutOfRangeException(_queryOperator.ToString());
            }
        }
    }
}
