/*
 * Turns query-assets filters into asset specifications through AssetSpecificationFactory, compiles
 * each specification's expression and runs it over three in-memory assets. The result is the
 * comma-joined serial numbers of the matching assets, in list order. MatchingAll requires every
 * specification to hold, so the factory's output is tested as a conjunction, while Matching checks
 * a single specification. The cases fix which filter keys are recognized and how empty names,
 * unset slots and unknown support flags behave under the negated and ordering operators. The other
 * tests cover the active-state specification and And with the All identity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NationalInstruments.Skyline.AssetPerformanceManagement.Core.Specifications;
using NationalInstruments.Skyline.AssetPerformanceManagement.Repository.Asset.Model;
using NationalInstruments.Skyline.AssetPerformanceManagement.Repository.Asset.Specifications;
using NationalInstruments.Skyline.AssetPerformanceManagement.Repository.Calibration.Model;
using NationalInstruments.Skyline.AssetPerformanceManagement.Repository.Location.Model;
using NationalInstruments.Skyline.SkylineMessageLibrary.AssetPerformanceManagementMessageObjects;
using NationalInstruments.SystemApi;
using NationalInstruments.SystemsManagement;
using Xunit;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Tests.Repository.Asset
{
    /// <summary>
    /// The conditions a query-assets filter turns into, compiled and run over assets in memory.
    /// Every asset has each text field set (empty where missing, as assets read from a system have)
    /// and an external calibration, so that the expressions do not meet nulls that the database
    /// would tolerate.
    /// </summary>
    public class AssetSpecificationTests
    {
        /// <summary>
        /// Scope: in SysA, connected and present, slot 2, supports self calibration.
        /// NoName: no name, in SysB, disconnected but present, no slot, self calibration unknown.
        /// Meter: in SysA, connected but not present, slot 5, no self calibration.
        /// </summary>
        private static readonly IReadOnlyList<AssetEntry> Assets = new[]
        {
            CreateAsset("Scope", "S1", "NI", 4243, 0x7A3, "SysA", "m-a", 2, ConnectionState.Connected, IsPresentStatus.Present, true, new DateTime(2023, 1, 10)),
            CreateAsset("", "S2", "Keysight", 0, 0x1000, "SysB", "m-b", LocationHistoryEntry.UnsetSlotNumber, ConnectionState.Disconnected, IsPresentStatus.Present, null, new DateTime(2022, 5, 1)),
            CreateAsset("Meter", "S3", "NI", 4243, 0x2000, "SysA", "m-a", 5, ConnectionState.Connected, IsPresentStatus.NotPresent, false, new DateTime(2023, 6, 1)),
        };

        private static AssetEntry CreateAsset(string name, string serialNumber, string vendorName, uint vendorNumber, uint modelNumber,
            string systemName, string minionId, int slotNumber, ConnectionState connection, IsPresentStatus presence,
            bool? supportsSelfCalibration, DateTime externalCalibrationDate)
        {
            // The identifier joins model number, serial, vendor name and 1, so each asset's
            // location and external calibration share it. The next recommended date is one year
            // after the calibration date, and the calibration date also becomes the last-updated
            // date.
            var assetIdentifier = $"{modelNumber};{serialNumber};{vendorName};1";
            var location = LocationHistoryEntry.CreateBuilder()
                .WithAssetIdentifier(assetIdentifier)
                .WithSystemName(systemName)
                .WithMinionId(minionId)
                .WithSlotNumber(slotNumber)
                .WithState(new AssetStateEntry(connection, presence))
                .Build();
            var externalCalibration = CalibrationHistoryEntry.CreateBuilder()
                .WithAssetIdentifier(assetIdentifier)
                .WithCalibrationDate(externalCalibrationDate)
                .WithNextRecommendedDate(externalCalibrationDate.AddYears(1))
                .Build();

            return AssetEntry.CreateBuilder()
                .WithIdentification(modelNumber, "Model " + name, serialNumber, vendorNumber, vendorName, AttrBusType.PciPxi)
                .WithAssetName(name)
                .WithFirmwareVersion("1.0")
                .WithHardwareVersion("A")
                .WithVisaResourceName("PXI1Slot" + slotNumber)
                .WithLocation(location)
                .WithSupportsSelfCalibration(supportsSelfCalibration)
                .WithSupportsExternalCalibration(true)
                .WithExternalCalibration(externalCalibration)
                .WithLastUpdatedDate(externalCalibrationDate)
                .Build();
        }

        private static string Matching(Specification<AssetEntry> specification)
        {
            var predicate = specification.ToExpression().Compile();
            // The expected strings follow the list order S1, S2, S3, since Where keeps that order.
            return string.Join(",", Assets.Where(predicate).Select(asset => asset.SerialNumber));
        }

        private static string MatchingAll(IEnumerable<Specification<AssetEntry>> specifications)
        {
            // Each expression is compiled once. With an empty list, All is true for every asset,
            // so a filter with no recognized condition matches all three.
            var predicates = specifications.Select(specification => specification.ToExpression().Compile()).ToList();
            return string.Join(",", Assets.Where(asset => predicates.All(predicate => predicate(asset))).Select(asset => asset.SerialNumber));
        }

        public static IEnumerable<object[]> FilterCases()
        {
            object[] Case(string expected, QueryAssetsFilter filter) => new object[] { expected, filter };

            // A null filter and an empty filter both produce no restricting specification.
            yield return Case("S1,S2,S3", null);
            yield return Case("S1,S2,S3", new QueryAssetsFilter());
            // A condition whose key is not the field's name is left out.
            yield return Case("S1,S2,S3", new QueryAssetsFilter { NameQuery = new FilterQuery<string>("Name", "Scope", QueryOperator.Equals) });
            // Contains "e" matches Scope and Meter; the empty name of S2 contains no e.
            yield return Case("S1,S3", new QueryAssetsFilter { NameQuery = new FilterQuery<string>("AssetName", "e", QueryOperator.Contains) });
            // The negated text operators leave out assets whose value is empty.
            yield return Case("S3", new QueryAssetsFilter { NameQuery = new FilterQuery<string>("AssetName", "Scope", QueryOperator.DoesNotContain) });
            yield return Case("S2", new QueryAssetsFilter { SerialNumberQuery = new FilterQuery<string>("SerialNumber", "S2", QueryOperator.Equals) });
            yield return Case("S1,S3", new QueryAssetsFilter { SystemNameQuery = new FilterQuery<string>("SystemName", "SysA", QueryOperator.Equals) });
            yield return Case("S1,S3", new QueryAssetsFilter { VendorNumberQuery = new FilterQuery<long>("VendorNumber", 4243, QueryOperator.Equals) });
            // 0x2000 is Meter's model number, so LessThan keeps 0x7A3 and 0x1000.
            yield return Case("S1,S2", new QueryAssetsFilter { ModelNumberQuery = new FilterQuery<long>("ModelNumber", 0x2000, QueryOperator.LessThan) });
            // The ordering and inequality operators on the slot leave out assets without a slot.
            yield return Case("S3", new QueryAssetsFilter { SlotNumberQuery = new FilterQuery<int>("SlotNumber", 2, QueryOperator.DoesNotEqual) });
            // Only slot 2 is below 3, and S2's unset slot is left out.
            yield return Case("S1", new QueryAssetsFilter { SlotNumberQuery = new FilterQuery<int>("SlotNumber", 3, QueryOperator.LessThan) });
            yield return Case("S1", new QueryAssetsFilter { SupportsSelfCalibrationQuery = new FilterQuery<bool>("SupportsSelfCalibration", true, QueryOperator.Equals) });
            // An unknown support flag is unequal to any value.
            yield return Case("S2,S3", new QueryAssetsFilter { SupportsSelfCalibrationQuery = new FilterQuery<bool>("SupportsSelfCalibration", true, QueryOperator.DoesNotEqual) });
            // GreaterThanOrEqual includes the bound, so S1, calibrated exactly on it, matches
            // along with the later S3.
            yield return Case("S1,S3", new QueryAssetsFilter { LastExternalCalibrationDateQuery = new FilterQuery<DateTime>("ExternalCalibration.Date", new DateTime(2023, 1, 10), QueryOperator.GreaterThanOrEqual) });
            // Next dates are one year after calibration, so only S2, calibrated earliest, falls
            // before the bound.
            yield return Case("S2", new QueryAssetsFilter { NextRecommendedCalibrationDateQuery = new FilterQuery<DateTime>("ExternalCalibration.NextRecommendedDate", new DateTime(2024, 1, 10), QueryOperator.LessThan) });
            // Presence follows IsPresentStatus only, not the connection: S2 is disconnected but
            // present.
            yield return Case("S1,S2", new QueryAssetsFilter { AssetPresenceQuery = new FilterQuery<AssetPresenceStatus>("AssetPresence", AssetPresenceStatus.Present, QueryOperator.Equals) });
            // Name containing e gives S1 and S3, SysA keeps both, and presence not Present leaves
            // only S3.
            yield return Case("S3", new QueryAssetsFilter
            {
                NameQuery = new FilterQuery<string>("AssetName", "e", QueryOperator.Contains),
                SystemNameQuery = new FilterQuery<string>("SystemName", "SysA", QueryOperator.Equals),
                AssetPresenceQuery = new FilterQuery<AssetPresenceStatus>("AssetPresence", AssetPresenceStatus.Present, QueryOperator.DoesNotEqual)
            });
        }

        [Theory]
        [MemberData(nameof(FilterCases))]
        public void Factory_TurnsEachRecognizedConditionIntoASpecificationAllMustMeet(string expectedSerialNumbers, QueryAssetsFilter filter)
        {
            var specifications = new AssetSpecificationFactory().CreateSpecifications(filter).ToList();

            Assert.Equal(expectedSerialNumbers, MatchingAll(specifications));
        }

        [Fact]
        public void ActiveStateSpecification_NeedsAConnectedSystemAndAPresentAsset()
        {
            // Only S1 is both connected and present. With false, the specification matches the
            // rest: S2 is disconnected and S3 is not present.
            Assert.Equal("S1", Matching(new AssetWithActiveStateSpecification()));
            Assert.Equal("S2,S3", Matching(new AssetWithActiveStateSpecification(false)));
        }

        [Fact]
        public void And_CombinesTwoSpecificationsAndDropsTheIdentity()
        {
            var inSystemA = new AssetWithSystemNameSpecification("SysA", QueryOperator.Equals);
            var present = new AssetWithPresenceSpecification(AssetPresenceStatus.Present, QueryOperator.Equals);

            // S3 is in SysA but not present, so only S1 satisfies both.
            Assert.Equal("S1", Matching(inSystemA.And(present)));
            // When either side is All, And returns the other operand itself, and All on its own
            // matches every asset.
            Assert.Same(inSystemA, Specification<AssetEntry>.All.And(inSystemA));
            Assert.Same(inSystemA, inSystemA.And(Specification<AssetEntry>.All));
            Assert.Equal("S1,S2,S3", Matching(Specification<AssetEntry>.All));
        }
    }
}
