/*
 * Drives the asset, location history, calibration history and service policy stores that
 * DataStoreFactory composes against a real Mongo server, so filters, updates, paging and counts
 * run as Mongo commands. xUnit makes a new instance of the class for every test, and each instance
 * opens a TestDatabase with a freshly named database, so no test sees another's documents. The
 * static builders make assets whose location and external calibration share one identifier string.
 * ThreeAssets gives the fixed set that the filter, paging and counting tests compare against. One
 * test goes past the factory to a calibration provider built by hand, to reach its list insert.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MongoDB.Bson;
using NationalInstruments.Skyline.AssetPerformanceManagement.Core;
using NationalInstruments.Skyline.AssetPerformanceManagement.Core.Specifications;
using NationalInstruments.Skyline.AssetPerformanceManagement.Repository;
using NationalInstruments.Skyline.AssetPerformanceManagement.Repository.Asset;
using NationalInstruments.Skyline.AssetPerformanceManagement.Repository.Asset.Model;
using NationalInstruments.Skyline.AssetPerformanceManagement.Repository.Asset.Specifications;
using NationalInstruments.Skyline.AssetPerformanceManagement.Repository.Calibration;
using NationalInstruments.Skyline.AssetPerformanceManagement.Repository.Calibration.Model;
using NationalInstruments.Skyline.AssetPerformanceManagement.Repository.Core.Model;
using NationalInstruments.Skyline.AssetPerformanceManagement.Repository.Location;
using NationalInstruments.Skyline.AssetPerformanceManagement.Repository.Location.Model;
using NationalInstruments.Skyline.AssetPerformanceManagement.Repository.Policies;
using NationalInstruments.Skyline.AssetPerformanceManagement.Repository.Policies.Model;
using NationalInstruments.Skyline.DataStore;
using NationalInstruments.Skyline.DataStore.Providers.Mongo;
using NationalInstruments.Skyline.SkylineMessageLibrary.AssetPerformanceManagementMessageObjects;
using NationalInstruments.SystemApi;
using NationalInstruments.SystemsManagement;
using Xunit;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Tests.Repository
{
    /// <summary>
    /// The data stores as DataStoreFactory builds them, each test on a database of its own on the
    /// Mongo stand-in, so that every filter, update and paging runs as a Mongo command.
    /// </summary>
    public class DataStoreTests
    {
        /// <summary>
        /// Marked UTC because Mongo keeps dates as UTC instants. Every date in the tests is this
        /// one shifted, so equality and range checks line up with what comes back.
        /// </summary>
        private static readonly DateTime January = new DateTime(2023, 1, 10, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// Made per test instance, so each test gets its own database name and starts empty.
        /// </summary>
        private readonly TestDatabase _database = new TestDatabase();

        /// <summary>
        /// Asked of the factory on every access rather than kept; the tests expect writes made
        /// through one access to be read back through the next.
        /// </summary>
        private IAssetDataStore Assets => _database.Factory.GetOrCreateAssetDataStore(_database.Settings, TestDatabase.Logger);

        private ILocationHistoryDataStore Locations => _database.Factory.GetOrCreateLocationHistoryDataStore(_database.Settings, TestDatabase.Logger);

        private ICalibrationHistoryDataStore Calibrations => _database.Factory.GetOrCreateCalibrationHistoryDataStore(_database.Settings, TestDatabase.Logger);

        private IServicePolicyDataStore Policies => _database.Factory.GetOrCreateServicePolicyDataStore(_database.Settings, TestDatabase.Logger);

        /// <summary>
        /// Scope: in SysA, connected and present, slot 2, supports self calibration.
        /// NoName: no name, in SysB, disconnected but present, no slot, self calibration unknown.
        /// Meter: in SysA, connected but not present, slot 5, no self calibration.
        /// </summary>
        private static IEnumerable<AssetEntry> ThreeAssets()
        {
            // Its external calibration on January gives a next recommended date of exactly January
            // plus one year, the edge case for the LessThan filter and for the count before a
            // date.
            yield return Asset("Scope", "S1", 0x7A3, "SysA", 2, ConnectionState.Connected, IsPresentStatus.Present, true, January);
            // Empty name, unset slot and null self-calibration support. The filter cases expect
            // this asset to drop out of a DoesNotContain name match and a DoesNotEqual slot match,
            // yet to pass the DoesNotEqual true self-calibration match.
            yield return Asset("", "S2", 0x1000, "SysB", LocationHistoryEntry.UnsetSlotNumber, ConnectionState.Disconnected, IsPresentStatus.Present, null, January.AddYears(-1));
            // Calibrated five months after January, so it passes the date filter that S2 fails. It
            // is not present, so it is the one asset the combined filter keeps.
            yield return Asset("Meter", "S3", 0x2000, "SysA", 5, ConnectionState.Connected, IsPresentStatus.NotPresent, false, January.AddMonths(5));
        }

        private static AssetEntry Asset(string name, string serialNumber, uint modelNumber = 0x7A3, string systemName = "SysA", int slotNumber = 2,
            ConnectionState connection = ConnectionState.Connected, IsPresentStatus presence = IsPresentStatus.Present,
            bool? supportsSelfCalibration = true, DateTime? externalCalibrationDate = null)
        {
            // Location and external calibration entries carry this same identifier. The model
            // number is written in decimal, so the defaults give "1955;S1;NI;1". Two assets with
            // the same model and serial number collide, whatever their names.
            var assetIdentifier = $"{modelNumber};{serialNumber};NI;1";
            var calibrationDate = externalCalibrationDate ?? January;
            return AssetEntry.CreateBuilder()
                .WithIdentification(modelNumber, "Model " + name, serialNumber, 4243, "NI", AttrBusType.PciPxi)
                .WithAssetName(name)
                .WithFirmwareVersion("1.0")
                .WithHardwareVersion("A")
                .WithVisaResourceName("PXI1Slot" + slotNumber)
                .WithLocation(Location(assetIdentifier, "m-" + systemName, January, systemName, slotNumber, connection, presence))
                .WithTemperatureSensors(new SensorTemperatureEntry[0])
                .WithKeywords(new string[0])
                .WithProperties(new Dictionary<string, string>())
                .WithSupportsSelfCalibration(supportsSelfCalibration)
                .WithSupportsExternalCalibration(true)
                .WithSupportsAnyCalibration(supportsSelfCalibration == true)
                .WithExternalCalibration(Calibration(assetIdentifier, CalibrationTypeEntry.ExternalCalibration, calibrationDate))
                .WithLastUpdatedDate(calibrationDate)
                .Build();
        }

        private static LocationHistoryEntry Location(string assetIdentifier, string minionId, DateTime createdDate, string systemName = "SysA",
            int slotNumber = 2, ConnectionState connection = ConnectionState.Connected, IsPresentStatus presence = IsPresentStatus.Present)
        {
            return LocationHistoryEntry.CreateBuilder()
                .WithAssetIdentifier(assetIdentifier)
                .WithMinionId(minionId)
                .WithSystemName(systemName)
                .WithSlotNumber(slotNumber)
                .WithState(new AssetStateEntry(connection, presence))
                .WithCreatedDate(createdDate)
                .Build();
        }

        /// <summary>
        /// The next recommended date is one year after the calibration date, which the date filters
        /// and the due-date count depend on.
        /// </summary>
        private static CalibrationHistoryEntry Calibration(string assetIdentifier, CalibrationTypeEntry type, DateTime date)
        {
            return CalibrationHistoryEntry.CreateBuilder()
                .WithAssetIdentifier(assetIdentifier)
                .WithCalibrationType(type)
                .WithCalibrationDate(date)
                .WithNextRecommendedDate(date.AddYears(1))
                .WithTemperatureSensors(new SensorTemperatureEntry[0])
                .Build();
        }

        [Fact]
        public void AnAssetIsInsertedReadAndUpdatedByItsIdentifier()
        {
            var asset = Asset("Scope", "S1");
            Assets.InsertOrUpdate(asset);
            Assert.Equal("Scope", Assets.GetByIdentifier(asset.AssetIdentifier).AssetName);

            // Rebuilt from the stored asset, so the identifier stays the same and InsertOrUpdate
            // replaces the document instead of adding one, which the count of 1 at the end checks.
            Assets.InsertOrUpdate(AssetEntry.CreateBuilder().From(asset).WithAssetName("Scope 2").WithKeywords(new[] { "lab" }).Build());
            // Sets only the custom properties; the test then expects the name and keywords from
            // the previous update to survive alongside them.
            Assets.UpdateAssetProperties(asset.AssetIdentifier, new[]
            {
                new KeyValuePair<UpdatableAssetProperty, object>(UpdatableAssetProperty.Properties, new Dictionary<string, string> { { "Room", "B12" } })
            });

            var stored = Assets.GetByIdentifier(asset.AssetIdentifier);
            Assert.Equal("Scope 2", stored.AssetName);
            Assert.Equal(new[] { "lab" }, stored.Keywords);
            Assert.Equal("B12", stored.Properties["Room"]);
            Assert.Equal(1, Assets.GetAssetsCount());
        }

        [Fact]
        public void InsertingAnAssetThatExistsFailsAsADuplicate()
        {
            var asset = Asset("Scope", "S1");
            Assets.Insert(asset);
            // Same default model and serial number as asset, so the identifier matches even though
            // the name differs.
            var again = Asset("Scope again", "S1");

            var exception = Assert.Throws<ProviderDuplicateKeyException<AssetEntry>>(() => Assets.Insert(again));

            // A single insert reports nothing processed, hands back the very instance it refused,
            // and leaves the first document's name in place.
            Assert.Empty(exception.ProcessedItems);
            Assert.Same(again, exception.DuplicateItems.Single());
            Assert.Equal("Scope", Assets.GetAll().Single().AssetName);
        }

        [Fact]
        public void InsertingManyGoesOnPastEachDuplicateAndReportsWhichWentIn()
        {
            // Stored through the data store and then seen by the hand-built provider below, so
            // both use the same assetCalibration collection in this database.
            Calibrations.Insert(Calibration("a", CalibrationTypeEntry.ExternalCalibration, January));
            // Built directly on the server at the test port, with a five-second timeout, to call
            // the provider's list insert.
            var context = new MongoDataContext(new ConnectionSettings("127.0.0.1", TestDatabase.Port, _database.Name, TimeSpan.FromSeconds(5)));
            var provider = new MongoCalibrationHistoryProvider(context, "assetCalibration");
            // Same asset and date as the stored entry but a self calibration, so it is not a
            // duplicate.
            var first = Calibration("a", CalibrationTypeEntry.SelfCalibration, January);
            var stored = Calibration("a", CalibrationTypeEntry.ExternalCalibration, January);
            var second = Calibration("b", CalibrationTypeEntry.ExternalCalibration, January);
            // Differs from first only in its comments. The test expects it to be refused, so
            // comments are not part of what makes an entry unique.
            var repeated = CalibrationHistoryEntry.CreateBuilder().From(first).WithComments("again").Build();

            var exception = Assert.Throws<ProviderDuplicateKeyException<CalibrationHistoryEntry>>(
                () => provider.Insert(new[] { first, stored, second, repeated }));

            // Both lists keep input order, and the insert carries on past stored to insert second.
            // The collection ends with the earlier entry plus first and second, three in all.
            Assert.Equal(new[] { first, second }, exception.ProcessedItems);
            Assert.Equal(new[] { stored, repeated }, exception.DuplicateItems);
            Assert.Equal(3, provider.CountAll());
        }

        /// <summary>
        /// Each case pairs the sorted, comma-joined serial numbers expected with a filter over
        /// ThreeAssets. A null filter returns all three. In the last case, names containing e give
        /// S1 and S3, SysA keeps both, and not present leaves only S3.
        /// </summary>
        public static IEnumerable<object[]> FilterCases()
        {
            object[] Case(string expected, QueryAssetsFilter filter) => new object[] { expected, filter };

            yield return Case("S1,S2,S3", null);
            yield return Case("S1,S3", new QueryAssetsFilter { NameQuery = new FilterQuery<string>("AssetName", "e", QueryOperator.Contains) });
            // S2 has an empty name, which does not contain Scope, yet the expected result is S3
            // alone.
            yield return Case("S3", new QueryAssetsFilter { NameQuery = new FilterQuery<string>("AssetName", "Scope", QueryOperator.DoesNotContain) });
            // The unset slot of S2 is expected not to match DoesNotEqual 2.
            yield return Case("S3", new QueryAssetsFilter { SlotNumberQuery = new FilterQuery<int>("SlotNumber", 2, QueryOperator.DoesNotEqual) });
            yield return Case("S2,S3", new QueryAssetsFilter { SupportsSelfCalibrationQuery = new FilterQuery<bool>("SupportsSelfCalibration", true, QueryOperator.DoesNotEqual) });
            yield return Case("S1,S3", new QueryAssetsFilter { LastExternalCalibrationDateQuery = new FilterQuery<DateTime>("ExternalCalibration.Date", January, QueryOperator.GreaterThanOrEqual) });
            // Next recommended dates are January plus a year for S1, which is not less than the
            // bound, January for S2, and a year and five months on for S3, so only S2 matches.
            yield return Case("S2", new QueryAssetsFilter { NextRecommendedCalibrationDateQuery = new FilterQuery<DateTime>("ExternalCalibration.NextRecommendedDate", January.AddYears(1), QueryOperator.LessThan) });
            yield return Case("S3", new QueryAssetsFilter
            {
                NameQuery = new FilterQuery<string>("AssetName", "e", QueryOperator.Contains),
                SystemNameQuery = new FilterQuery<string>("SystemName", "SysA", QueryOperator.Equals),
                AssetPresenceQuery = new FilterQuery<AssetPresenceStatus>("AssetPresence", AssetPresenceStatus.Present, QueryOperator.DoesNotEqual)
            });
        }

        [Theory]
        [MemberData(nameof(FilterCases))]
        public void TheSpecificationsRunAsMongoQueries(string expectedSerialNumbers, QueryAssetsFilter filter)
        {
            foreach (var asset in ThreeAssets())
            {
                Assets.Insert(asset);
            }

            // Null pagination returns every match. Results are sorted before comparing, so the
            // store's order is not checked here.
            var found = Assets.GetAssets(new AssetSpecificationFactory().CreateSpecifications(filter), null);

            Assert.Equal(expectedSerialNumbers, string.Join(",", found.Select(asset => asset.SerialNumber).OrderBy(serial => serial)));
        }

        [Theory]
        [InlineData(0, -1, "S1,S2,S3")]
        [InlineData(1, 1, "S2")]
        [InlineData(2, 5, "S3")]
        public void AssetsArePagedBySkipAndTake(int skip, int take, string expectedSerialNumbers)
        {
            foreach (var asset in ThreeAssets())
            {
                Assets.Insert(asset);
            }

            var page = Assets.GetAssets(new[] { Specification<AssetEntry>.All }, PaginationQuery.CreatePaginationQueryFilter(skip, take));

            // Not sorted, so the expected strings also require results in insertion order S1, S2,
            // S3.
            Assert.Equal(expectedSerialNumbers, string.Join(",", page.Select(asset => asset.SerialNumber)));
        }

        [Fact]
        public void AssetsAreCountedByStateAndCalibration()
        {
            foreach (var asset in ThreeAssets())
            {
                Assets.Insert(asset);
            }

            Assert.Equal(3, Assets.GetAssetsCount());
            // Only S1 is both connected and present; S2 is disconnected and S3 is not present.
            Assert.Equal(1, Assets.GetActiveAssetsCount());
            Assert.Equal(1, Assets.GetAssetsSupportingCalibrationCount());
            // Only S1 supports any calibration, so a page of one starting at zero returns it.
            Assert.Equal("S1", Assets.GetPagedAssetsSupportingCalibration(PaginationQuery.CreatePaginationQueryFilter(0, 1)).Single().SerialNumber);
            // The bound is one day past January plus a year. S1, due exactly January plus a year,
            // and S2, due January, count; S3 does not.
            Assert.Equal(2, Assets.GetAssetRequiringCalibrationBeforeDateCount(January.AddYears(1).AddDays(1)));
            // Deletes by a list of identifiers, here S1 and S3, leaving S2.
            Assets.DeleteAssetsWithIdentifiers(Assets.GetAll().Where(asset => asset.SerialNumber != "S2").Select(asset => asset.AssetIdentifier));
            Assert.Equal("S2", Assets.GetAll().Single().SerialNumber);
        }

        [Fact]
        public void LocationHistoryKeepsOnlyChangesAndAnswersByDateAndMinion()
        {
            Locations.Insert(Location("a", "m-1", January));
            // Same asset and minion as the previous entry, a day later; the history read below
            // expects it not to be kept.
            Locations.Insert(Location("a", "m-1", January.AddDays(1)));
            Locations.Insert(Location("a", "m-2", January.AddDays(2)));
            Locations.Insert(Location("b", "m-1", January));

            // Two entries for a, not three, since the repeat on m-1 was dropped.
            Assert.Equal(new[] { "m-1", "m-2" }, Locations.GetEntireLocationHistoryForAsset("a").Select(entry => entry.MinionId));
            Assert.Equal("m-2", Locations.GetLatestLocationForAsset("a").MinionId);
            // Asked at the instant the m-2 entry was created, the expected answer is still m-1, so
            // an entry made at that exact date does not count yet.
            Assert.Equal("m-1", Locations.GetAssetLocationAtDate("a", January.AddDays(2)).MinionId);
            // From January to January plus two days, only the first entry falls inside. The end
            // instant holds the m-2 entry, which is left out.
            Assert.Single(Locations.GetLocationHistoryForAssetInsideInterval("a", January, January.AddDays(2)));
            // Asset a has moved to m-2, so only b is reported on m-1.
            Assert.Equal(new[] { "b" }, Locations.GetIdentifiersForAllAssetsInMinion("m-1"));

            // Removes a's entries only; b keeps its location.
            Locations.DeleteLocationHistoryForAsset("a");
            Assert.Null(Locations.GetLatestLocationForAsset("a"));
            Assert.NotNull(Locations.GetLatestLocationForAsset("b"));
        }

        [Fact]
        public void CalibrationHistoryIsPagedIgnoresRepeatsAndFindsTheLatestByType()
        {
            // External calibrations for a in January, February and March.
            for (var month = 0; month < 3; month++)
            {
                Calibrations.Insert(Calibration("a", CalibrationTypeEntry.ExternalCalibration, January.AddMonths(month)));
            }
            Calibrations.Insert(Calibration("a", CalibrationTypeEntry.SelfCalibration, January.AddMonths(5)));
            // Repeats the January external calibration for a; the count of 4 below expects it to
            // be ignored rather than stored again.
            Calibrations.Insert(Calibration("a", CalibrationTypeEntry.ExternalCalibration, January));
            Calibrations.Insert(Calibration("b", CalibrationTypeEntry.ExternalCalibration, January));

            Assert.Equal(4, Calibrations.GetEntireCalibrationHistoryForAsset("a", null).Count());
            // Skip 1 and take 2 over a's four entries gives two.
            Assert.Equal(2, Calibrations.GetEntireCalibrationHistoryForAsset("a", PaginationQuery.CreatePaginationQueryFilter(1, 2)).Count());
            // The self calibration is later, in June, but only external entries are considered, so
            // March is the latest.
            var latest = Calibrations.GetLatestCalibrationEntryForAsset("a", CalibrationTypeEntry.ExternalCalibration);
            Assert.Equal(January.AddMonths(2), latest.CalibrationDate);

            Calibrations.DeleteMultipleCalibrationEntries(new[] { latest.Id });
            Assert.Equal(3, Calibrations.GetEntireCalibrationHistoryForAsset("a", null).Count());
            // Clears both assets in one call; b's empty history shows the second identifier was
            // honored too.
            Calibrations.DeleteCalibrationHistoryForMultipleAssets(new[] { "a", "b" });
            Assert.Empty(Calibrations.GetEntireCalibrationHistoryForAsset("b", null));
        }

        [Fact]
        public void TheServicePolicyIsCreatedOnFirstReadAndUpsertedInPlace()
        {
            // Read before any policy is written; 30 days is what the store hands back for a
            // database with no policy yet.
            Assert.Equal(30, Policies.GetDaysForApproachingCalibrationDueDate());

            Policies.UpdateServicePolicy(new ServicePolicyEntry(new CalibrationPolicyEntry(45)));

            Assert.Equal(45, Policies.GetServicePolicy().CalibrationPolicy.DaysForApproachingCalibrationDueDate);
            // There is one document after the read and the update, so the update replaced the
            // policy created by the read rather than adding another.
            Assert.Equal(1, _database.Collection("servicePolicy").CountDocuments(new BsonDocument()));
        }
    }
}
