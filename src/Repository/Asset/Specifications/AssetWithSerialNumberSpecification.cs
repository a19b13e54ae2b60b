/*
 * Builds a filter expression on an asset's serial number for one of four string operators fixed at
 * construction: Contains, DoesNotContain, Equals and DoesNotEqual. Any other operator throws
 * ArgumentOutOfRangeException when ToExpression is called, not when the object is created.
 */
using System;
using System.Linq.Expressions;
using NationalInstruments.Skyline.AssetPerformanceManagement.Core.Specifications;
using NationalInstruments.Skyline.AssetPerformanceManagement.Repository.Asset.Model;
using NationalInstruments.Skyline.SkylineMessageLibrary.AssetPerformanceManagementMessageObjects;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Repository.Asset.Specifications
{
    internal class AssetWithSerialNumberSpecification : Specification<AssetEntry>
    {
        private readonly string _serialNumber;
        private readonly QueryOperator _queryOperator;

        public AssetWithSerialNumberSpecification(string serialNumber, QueryOperator queryOperator)
        {
            _serialNumber = serialNumber;
            _queryOperator = queryOperator;
        }

        public override Expression<Func<AssetEntry, bool>> ToExpression()
        {
            switch (_queryOperator)
            {
                case QueryOperator.Contains:
                    // Contains matches any asset whose serial number includes the value as a
                    // substring, so querying part of a serial returns every asset sharing that
                    // part.
                    return asset => asset.SerialNumber.Contains(_serialNumber);
                case QueryOperator.DoesNotContain:
                    // The negated operators also require a non-empty serial number, so assets with
                    // no serial number never match DoesNotContain or DoesNotEqual even though they
                    // would pass the plain negation.
                    return asset => !string.IsNullOrEmpty(asset.SerialNumber) && !asset.SerialNumber.Contains(_serialNumber);
                case QueryOperator.Equals:
                    // Equals has no empty-serial guard. So unlike DoesNotEqual, it matches an
                    // asset with an empty serial when the query value is empty too.
                    return asset => asset.SerialNumber == _serialNumber;
                case QueryOperator.DoesNotEqual:
                    return asset => !string.IsNullOrEmpty(asset.SerialNumber) && asset.SerialNumber != _serialNumber;
                default:
                    // Operators such as GreaterThan reach this branch and throw only when the
                    // expression is requested.
                    throw new ArgumentOutOfRangeException(_queryOperator.ToString());
            }
        }
    }
}
