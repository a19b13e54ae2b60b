/*
 * Supplies a filter on asset entries that compares the next recommended external calibration date
 * with a date set at construction, using one of six QueryOperator comparisons. The comparison is
 * fixed when the expression is built, and the tree is returned for a caller to compile or
 * translate. An operator outside the six throws when ToExpression runs.
 */
using System;
using System.Linq.Expressions;
using NationalInstruments.Skyline.AssetPerformanceManagement.Core.Specifications;
using NationalInstruments.Skyline.AssetPerformanceManagement.Repository.Asset.Model;
using NationalInstruments.Skyline.SkylineMessageLibrary.AssetPerformanceManagementMessageObjects;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Repository.Asset.Specifications
{
    /// <summary>
    /// Filters asset records by the next recommended date of their external calibration using one of six comparison operators.
    /// </summary>
    internal class AssetWithNextRecommendedExternalCalibrationDateSpecification : Specification<AssetEntry>
    {
        /// <summary>
        /// Compared by ticks alone, so its Kind plays no part in any of the comparisons.
        /// </summary>
        private readonly DateTime _nextRecommendedCalibrationDate;
        private readonly QueryOperator _queryOperator;

        /// <summary>
        /// The date and operator are only stored here; they are not checked until ToExpression
        /// runs.
        /// </summary>
        public AssetWithNextRecommendedExternalCalibrationDateSpecification(DateTime nextRecommendedCalibrationDate, QueryOperator queryOperator)
        {
            _nextRecommendedCalibrationDate = nextRecommendedCalibrationDate;
            _queryOperator = queryOperator;
        }

        public override Expression<Func<AssetEntry, bool>> ToExpression()
        {
            switch (_queryOperator)
            {
                case QueryOperator.Equals:
                    // Uses NextRecommendedDate, not CalibrationDate, under the same
                    // ExternalCalibration entry.
                    return asset => asset.ExternalCalibration.NextRecommendedDate.Equals(_nextRecommendedCalibrationDate);
                case QueryOperator.DoesNotEqual:
                    return asset => !asset.ExternalCalibration.NextRecommendedDate.Equals(_nextRecommendedCalibrationDate);
                case QueryOperator.GreaterThan:
                    // Finds assets due after the stored date: one due a day later matches, one due
                    // that same instant does not.
                    return asset => asset.ExternalCalibration.NextRecommendedDate > _nextRecommendedCalibrationDate;
                case QueryOperator.GreaterThanOrEqual:
                    return asset => asset.ExternalCalibration.NextRecommendedDate >= _nextRecommendedCalibrationDate;
                case QueryOperator.LessThan:
                    // Finds assets due before the stored date; an asset due at exactly the stored
                    // instant needs LessThanOrEqual.
                    return asset => asset.ExternalCalibration.NextRecommendedDate < _nextRecommendedCalibrationDate;
                case QueryOperator.LessThanOrEqual:
                    return asset => asset.ExternalCalibration.NextRecommendedDate <= _nextRecommendedCalibrationDate;
                default:
                    // The exception is thrown from ToExpression itself, so a bad operator fails
                    // before any asset is read.
                    throw new ArgumentOutOfRangeException(_queryOperator.ToString());
            }
        }
    }
}
