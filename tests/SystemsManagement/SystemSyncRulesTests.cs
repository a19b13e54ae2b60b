/*
 * Checks which system and slot each asset ends up recorded in, and whether it is present, when the
 * update strategies write a system's instruments into the data stores. Each test instance builds
 * its own stores in its constructor. Sync fills the in-memory Systems with a disconnected minion
 * and runs InitializationStrategy on it. Location then reads an asset back as a "minion slot
 * presence" string. Sync has to run before Location, because Location reads assets that only the
 * strategies write.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using NationalInstruments.Skyline.AssetPerformanceManagement.Infrastructure.Composition;
using NationalInstruments.Skyline.AssetPerformanceManagement.Repository;
using NationalInstruments.Skyline.AssetPerformanceManagement.SystemsManagement;
using NationalInstruments.Skyline.AssetPerformanceManagement.Tests.Support;
using NationalInstruments.Skyline.MessageBus;
using NationalInstruments.Skyline.Shared.Service;
using NationalInstruments.SystemApi;
using NationalInstruments.SystemsManagement;
using NationalInstruments.SystemsManagement.Core;
using NationalInstruments.SystemsManagement.Sms;
using Xunit;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Tests.SystemsManagement
{
    /// <summary>
    /// The rules by which the update strategies write a system's assets, on the data stores as
    /// DataStoreFactory builds them (a database of each test's own). The systems are disconnected,
    /// so the strategies use the bags as given and run no refresh job.
    /// </summary>
    public class SystemSyncRulesTests
    {
        /// <summary>
        /// Shared by Sync, the strategies and the tests, so a test can change a minion's bags after
        /// syncing it and before it runs another strategy.
        /// </summary>
        private readonly Systems _systems = new Systems();
        private readonly TraceLogger _traceLogger = new TraceLogger("Tests");
        private readonly DataStoreWrapper _stores;

        public SystemSyncRulesTests()
        {
            var factory = SkylineCompositionHostFactory.CreateSkylineCompositionHost().GetExportedValue<IDataStoreFactory>();
            // The new GUID in the section name gives every test instance a settings section of its
            // own, and so a database of its own. Because xUnit builds one instance per test,
            // assets synced in one test never show up in another.
            var settings = new ServiceSettings(ServiceFixture.Sections("niapm-rules-" + Guid.NewGuid().ToString("N"))[0]);
            _stores = new DataStoreWrapper(factory.GetOrCreateAssetDataStore(settings, _traceLogger),
                factory.GetOrCreateLocationHistoryDataStore(settings, _traceLogger),
                factory.GetOrCreateCalibrationHistoryDataStore(settings, _traceLogger));
        }

        /// <summary>
        /// Puts a disconnected system holding the given instruments (serial number, slot, presence)
        /// in place and syncs it as the start does.
        /// </summary>
        private void Sync(string minionId, params (string Serial, int Slot, IsPresentStatus Presence)[] instruments)
        {
            // The dictionary indexer replaces any minion already stored under this id, so syncing
            // the same id again swaps its whole set of bags.
            _systems.Minions[minionId] = new Minion
            {
                Id = minionId,
                ConnectionInformation = new ConnectionInformation { State = ConnectionState.Disconnected },
                BagsWithResourceUris = instruments.Select(instrument =>
                {
                    var bag = new PropertyBag();
                    bag.SetProperty(AttributeTag.ItemIsDevice, true, true);
                    bag.SetProperty(AttributeTag.SerialNumber, instrument.Serial, true);
                    // The model, vendor and bus-type values are the same for every instrument, and
                    // they are the ones Location puts into the identifier it reads by. Only the
                    // serial tells two assets apart.
                    bag.SetProperty(AttributeTag.ModelNumber, 100, true);
                    bag.SetProperty(AttributeTag.VendorNumber, 4243, true);
                    bag.SetProperty(AttributeTag.ProvidesBusType, 1, true);
                    bag.SetProperty(AttributeTag.SlotNumber, instrument.Slot, true);
                    // The presence is stored as the enum's integer value.
                    bag.SetProperty(AttributeTag.IsPresentStatus, (int)instrument.Presence, true);
                    // The resource URI is built from the slot, so slot 2 gives "pxi/PXI1Slot2".
                    return new PropertyBagWithResourceUri("pxi/PXI1Slot" + instrument.Slot, bag);
                }).ToList()
            };
            // Blocking on the task means the assets are already stored when Sync returns, so the
            // assertions that follow read the written state.
            new InitializationStrategy(_stores, _systems, _traceLogger).UpdateAsync(minionId).GetAwaiter().GetResult();
        }

        private string Location(string serial)
        {
            // For serial "A1" this reads identifier "100;A1;4243;1".
            var location = _stores.AssetDataStore.GetByIdentifier($"100;{serial};4243;1").Location;
            // For an asset in slot 2 of m-a that is present, this gives "m-a 2 Present".
            return $"{location.MinionId} {location.SlotNumber} {location.AssetState.AssetPresence}";
        }

        [Fact]
        public void AssetsMissingFromASystemAreMarkedNotPresentUnlessTheyMovedElsewhere()
        {
            // A3 starts in slot 4 of m-a and is then reported by m-b in slot 5, so its stored
            // location moves to m-b.
            Sync("m-a", ("A1", 2, IsPresentStatus.Present), ("A2", 3, IsPresentStatus.Present), ("A3", 4, IsPresentStatus.Present));
            Sync("m-b", ("A3", 5, IsPresentStatus.Present));
            // Take(1) keeps only A1's bag, since Select kept the order the instruments were given
            // in. A2 and A3 are now missing from m-a.
            _systems.Minions["m-a"].BagsWithResourceUris = _systems.Minions["m-a"].BagsWithResourceUris.Take(1).ToList();

            new PropertyBagUpdatedStrategy(_stores, _systems, _traceLogger).UpdateAsync("m-a").GetAwaiter().GetResult();

            // A2 keeps its last system and slot but is marked NotPresent. A3 is left as it was,
            // because its location is already on m-b.
            Assert.Equal(new[] { "m-a 2 Present", "m-a 3 NotPresent", "m-b 5 Present" }, new[] { "A1", "A2", "A3" }.Select(Location));
        }

        /// <summary>
        /// In each row A1 is first placed in slot 2 of m-a. A NotPresent report from another slot
        /// (row 1) or another system (row 2) changes nothing. The same report from m-a slot 2 (row
        /// 3) marks A1 NotPresent. A Present report from elsewhere (row 4) moves it there.
        /// </summary>
        [Theory]
        [InlineData("m-a", 5, IsPresentStatus.NotPresent, "m-a 2 Present")]
        [InlineData("m-b", 2, IsPresentStatus.NotPresent, "m-a 2 Present")]
        [InlineData("m-a", 2, IsPresentStatus.NotPresent, "m-a 2 NotPresent")]
        [InlineData("m-b", 5, IsPresentStatus.Present, "m-b 5 Present")]
        public void ANotPresentReportCountsOnlyFromTheSystemAndSlotTheAssetIsIn(string minionId, int slot, IsPresentStatus presence, string location)
        {
            Sync("m-a", ("A1", 2, IsPresentStatus.Present));

            // When minionId is "m-a", this replaces the minion stored by the first Sync.
            Sync(minionId, ("A1", slot, presence));

            Assert.Equal(location, Location("A1"));
        }

        /// <summary>
        /// The systems management client as the strategies use it: the systems put in place.
        /// </summary>
        private sealed class Systems : ISystemsManager
        {
            /// <summary>
            /// GetMinionAsync uses the indexer, so asking for an id that was never synced throws
            /// KeyNotFoundException.
            /// </summary>
            public Dictionary<string, Minion> Minions { get; } = new Dictionary<string, Minion>();

            /// <summary>
            /// The accessors are empty, so handlers that are added are dropped and no event is ever
            /// raised.
            /// </summary>
            public event EventHandler<MinionUpdatedEventArgs> MinionUpdated { add { } remove { } }

            public event EventHandler<JobCompletedEventArgs> JobCompleted { add { } remove { } }

            public Task<IEnumerable<Minion>> GetMinionsAsync() => Task.FromResult<IEnumerable<Minion>>(Minions.Values);

            public Task<Minion> GetMinionAsync(string minionId) => Task.FromResult(Minions[minionId]);

            /// <summary>
            /// These throw NotSupportedException. A test that reaches a job query or a refresh job
            /// fails instead of going on silently.
            /// </summary>
            public Task<IEnumerable<Job>> GetJobsAsync(string jobId = null, string resourceFunction = null) => throw new NotSupportedException();

            public Task<PopulateOrRefreshFunctionResult> RunPopulateOrRefreshJobAsync(string minionId, IEnumerable<ResourceTags> resources,
                JobOptions options) => throw new NotSupportedException();
        }
    }
}
