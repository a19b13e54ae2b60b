/*
 * Filters assets by the slot number in their location, comparing it with an integer fixed at
 * construction. Equals, DoesNotEqual and the four ordering operators are supported. Each operator
 * other than Equals first drops assets whose slot equals LocationHistoryEntry.UnsetSlotNumber. Any
 * other operator makes ToExpression throw.
 */
using System;
using System.Linq.Expressions;
using NationalInstruments.Skyline.AssetPerformanceManagement.Core.Specifications;
using NationalInstruments.Skyline.AssetPerformanceManagement.Repository.Asset.Model;
using NationalInstruments.Skyline.AssetPerformanceManagement.Repository.Location.Model;
using NationalInstruments.Skyline.SkylineMessageLibrary.AssetPerformanceManagementMessageObjects;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Repository.Asset.Specifications
{
    /// <summary>
    /// A slot number of -1 is excluded from every operator except Equals, so DoesNotEqual 3 or
    /// LessThan 5 never returns an asset with slot -1, while Equals -1 still finds them.
    /// </summary>
    internal class AssetWithSlotNumberSpecification : Specification<AssetEntry>
    {
        private readonly int _slotNumber;
        private readonly QueryOperator _queryOperator;

        public AssetWithSlotNumberSpecification(int slotNumber, QueryOperator queryOperator)
        {
            _slotNumber = slotNumber;
            _queryOperator = queryOperator;
        }

        public override Expression<Func<AssetEntry, bool>> ToExpression()
        {
            switch (_queryOperator)
            {
                case QueryOperator.Equals:
                    // Equals has no unset guard, so a query for
                    // LocationHistoryEntry.UnsetSlotNumber itself returns exactly the assets whose
                    // slot is unset.
                    return asset => asset.Location.SlotNumber.Equals(_slotNumber);
                case QueryOperator.DoesNotEqual:
                    return asset => asset.Location.SlotNumber != LocationHistoryEntry.UnsetSlotNumber && !asset.Location.SlotNumber.Equals(_slotNumber);
                case QueryOperator.GreaterThan:
                    // The guard is tested first. With GreaterThan 2, an asset in slot 4 matches
                    // and one in slot 2 does not. An unset slot is dropped even when the query
                    // value lies below the unset value.
                    return asset => asset.Location.SlotNumber != LocationHistoryEntry.UnsetSlotNumber && asset.Location.SlotNumber > _slotNumber;
                case QueryOperator.GreaterThanOrEqual:
                    return asset => asset.Location.SlotNumber != LocationHistoryEntry.UnsetSlotNumber && asset.Location.SlotNumber >= _slotNumber;
                case QueryOperator.LessThan:
                    return asset => asset.Location.SlotNumber != LocationHistoryEntry.UnsetSlotNumber && asset.Location.SlotNumber < _slotNumber;
                case QueryOperator.LessThanOrEqual:
                    return asset => asset.Location.SlotNumber != LocationHistoryEntry.UnsetSlotNumber && asset.Location.SlotNumber <= _slotNumber;               
                default:
                    // String operators such as Contains have no meaning for a slot number and
                    // throw here.
                    throw new ArgumentOutOfRangeException(_queryOperator.ToString());
            }
        }
    }
}
