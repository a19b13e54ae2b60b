/*
 * Converts a query-assets filter into a list of asset specifications, adding one for each query
 * property that is set and whose Key holds the expected field name. Each accepted query passes its
 * Value and Operation to the matching specification class. Date and timestamp values go through
 * ConvertToUniversalTime first. A null filter, or one where no query passes its check, yields a
 * list holding only Specification.All, so callers always get at least one element. The list
 * follows the fixed order of the checks below, not any order in the filter.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using NationalInstruments.Skyline.AssetPerformanceManagement.Core;
using NationalInstruments.Skyline.AssetPerformanceManagement.Core.Specifications;
using NationalInstruments.Skyline.AssetPerformanceManagement.Repository.Asset.Model;
using NationalInstruments.Skyline.SkylineMessageLibrary.AssetPerformanceManagementMessageObjects;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Repository.Asset.Specifications
{
    /// <summary>
    /// The export lets the composition container supply this class wherever the factory interface
    /// for asset entries and asset filters is imported. The shared policy means one instance serves
    /// every importer, and the class holds no fields, so no state carries between calls.
    /// </summary>
    [Export(typeof(ISpecificationFactory<AssetEntry, QueryAssetsFilter>))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal class AssetSpecificationFactory : ISpecificationFactory<AssetEntry, QueryAssetsFilter>
    {
        /// <summary>
        /// Returns a new list on each call. An operator that a specification does not support is
        /// not rejected here, because the specification classes throw only later, when ToExpression
        /// is called.
        /// </summary>
        public IEnumerable<Specification<AssetEntry>> CreateSpecifications(QueryAssetsFilter filter)
        {
            // Specification.All stands for "no restriction" and is used both for a null filter and
            // for a filter that produced nothing.
            Specification<AssetEntry> emptySpecification = Specification<AssetEntry>.All;
            IList<Specification<AssetEntry>> specifications = new List<Specification<AssetEntry>>();

            // The early return keeps the property reads below from running on a null filter.
            if (filter == null)
            {
                specifications.Add(emptySpecification);
                return specifications;
            }

            // A query is skipped if it is null or if its Key differs from the literal. String ==
            // is ordinal and case-sensitive, so a SerialNumberQuery with Key "serialNumber"
            // silently adds nothing.
            if (filter.SerialNumberQuery != null && filter.SerialNumberQuery.Key == "SerialNumber")
                specifications.Add(new AssetWithSerialNumberSpecification(filter.SerialNumberQuery.Value,
                    filter.SerialNumberQuery.Operation));
            if (filter.ModelNameQuery != null && filter.ModelNameQuery.Key == "ModelName")
                specifications.Add(new AssetWithModelNameSpecification(filter.ModelNameQuery.Value,
                    filter.ModelNameQuery.Operation));
            if (filter.NameQuery != null && filter.NameQuery.Key == "AssetName")
                specifications.Add(new AssetWithNameSpecification(filter.NameQuery.Value,
                    filter.NameQuery.Operation));
            if (filter.VendorNameQuery != null && filter.VendorNameQuery.Key == "VendorName")
                specifications.Add(new AssetWithVendorNameSpecification(filter.VendorNameQuery.Value,
                    filter.VendorNameQuery.Operation));
            if (filter.FirmwareVersionQuery != null && filter.FirmwareVersionQuery.Key == "FirmwareVersion")
                specifications.Add(new AssetWithFirmwareVersionSpecification(filter.FirmwareVersionQuery.Value, filter.FirmwareVersionQuery.Operation));
            if (filter.HardwareVersionQuery != null && filter.HardwareVersionQuery.Key == "HardwareVersion")
                specifications.Add(new AssetWithHardwareVersionSpecification(filter.HardwareVersionQuery.Value, filter.HardwareVersionQuery.Operation));
            if (filter.VisaResourceNameQuery != null && filter.VisaResourceNameQuery.Key == "VisaResourceName")
                specifications.Add(new AssetWithVisaResourceNameSpecification(filter.VisaResourceNameQuery.Value, filter.VisaResourceNameQuery.Operation));
            if (filter.SystemNameQuery != null && filter.SystemNameQuery.Key == "SystemName")
                specifications.Add(new AssetWithSystemNameSpecification(filter.SystemNameQuery.Value, filter.SystemNameQuery.Operation));
            if (filter.MinionIdQuery != null && filter.MinionIdQuery.Key == "MinionId")
                specifications.Add(new AssetWithMinionIdSpecification(filter.MinionIdQuery.Value, filter.MinionIdQuery.Operation));
            if (filter.ModelNumberQuery != null && filter.ModelNumberQuery.Key == "ModelNumber")
                specifications.Add(new AssetWithModelNumberSpecification(filter.ModelNumberQuery.Value, filter.ModelNumberQuery.Operation));
            if (filter.VendorNumberQuery != null && filter.VendorNumberQuery.Key == "VendorNumber")
                specifications.Add(new AssetWithVendorNumberSpecification(filter.VendorNumberQuery.Value, filter.VendorNumberQuery.Operation));
            // The slot query's Value goes to a constructor taking an int, and the two Supports
            // queries below go to constructors taking a bool.
            if (filter.SlotNumberQuery != null && filter.SlotNumberQuery.Key == "SlotNumber")
                specifications.Add(new AssetWithSlotNumberSpecification(filter.SlotNumberQuery.Value, filter.SlotNumberQuery.Operation));
            if (filter.SupportsSelfCalibrationQuery != null && filter.SupportsSelfCalibrationQuery.Key == "SupportsSelfCalibration")
                specifications.Add(new AssetWithSupportsSelfCalibrationSpecification(filter.SupportsSelfCalibrationQuery.Value, filter.SupportsSelfCalibrationQuery.Operation));
            if (filter.SupportsExternalCalibrationQuery != null && filter.SupportsExternalCalibrationQuery.Key == "SupportsExternalCalibration")
                specifications.Add(new AssetWithSupportsExternalCalibrationSpecification(filter.SupportsExternalCalibrationQuery.Value, filter.SupportsExternalCalibrationQuery.Operation));
            // The date queries expect dotted Keys such as "ExternalCalibration.Date" rather than
            // their property names. Each date Value is converted with ConvertToUniversalTime
            // before the specification receives it.
            if (filter.LastExternalCalibrationDateQuery != null && filter.LastExternalCalibrationDateQuery.Key == "ExternalCalibration.Date")
                specifications.Add(new AssetWithLastExternalCalibrationDateSpecification(filter.LastExternalCalibrationDateQuery.Value.ConvertToUniversalTime(), filter.LastExternalCalibrationDateQuery.Operation));
            if (filter.NextRecommendedCalibrationDateQuery != null && filter.NextRecommendedCalibrationDateQuery.Key == "ExternalCalibration.NextRecommendedDate")
                specifications.Add(new AssetWithNextRecommendedExternalCalibrationDateSpecification(filter.NextRecommendedCalibrationDateQuery.Value.ConvertToUniversalTime(), filter.NextRecommendedCalibrationDateQuery.Operation));
            if (filter.LastSelfCalibrationDateQuery != null && filter.LastSelfCalibrationDateQuery.Key == "SelfCalibration.Date")
                specifications.Add(new AssetWithLastSelfCalibrationDateSpecification(filter.LastSelfCalibrationDateQuery.Value.ConvertToUniversalTime(), filter.LastSelfCalibrationDateQuery.Operation));
            if (filter.LastUpdatedTimestampQuery != null && filter.LastUpdatedTimestampQuery.Key == "LastUpdatedTimestamp")
                specifications.Add(new AssetWithLastUpdatedTimestampSpecification(filter.LastUpdatedTimestampQuery.Value.ConvertToUniversalTime(), filter.LastUpdatedTimestampQuery.Operation));
            if (filter.AssetPresenceQuery != null && filter.AssetPresenceQuery.Key == "AssetPresence")
                specifications.Add(new AssetWithPresenceSpecification(filter.AssetPresenceQuery.Value, filter.AssetPresenceQuery.Operation));
            // The connection specification compares this SystemConnectionState with the asset's
            // stored state by integer value.
            if (filter.SystemConnectionQuery != null && filter.SystemConnectionQuery.Key == "SystemConnection")
                specifications.Add(new AssetWithSystemConnectionSpecification(filter.SystemConnectionQuery.Value, filter.SystemConnectionQuery.Operation));

            if (!specifications.Any())
            {
                // always give empty specification if no other specifications
                specifications.Add(emptySpecification);
            }

            // The list now holds between one and twenty entries, and All never appears alongside
            // another specification.
            return specifications;
        }
    }
}
