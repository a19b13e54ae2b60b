/*
 * Drives the running service shared by the test collection and checks what it learns about systems
 * and their assets. Each change is made from outside: the start sync, minion and job events
 * published from the systems-management side, broadcasts sent through the client, and a metadata
 * PATCH. The results are then read back over HTTP. The service handles these changes
 * asynchronously, so assertions come after PollAsset has waited for the expected state. Tests that
 * change data the fixture shares put it back in finally blocks, so that other tests in the
 * collection keep seeing the starting state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading;
using NationalInstruments.Skyline.AssetPerformanceManagement.Core;
using NationalInstruments.Skyline.AssetPerformanceManagement.SystemsManagement;
using NationalInstruments.Skyline.AssetPerformanceManagement.Tests.Support;
using NationalInstruments.Skyline.SkylineMessageLibrary.AssetPerformanceManagementMessageObjects;
using NationalInstruments.Skyline.SkylineMessageLibrary.AssetPerformanceManagementMessages;
using NationalInstruments.SystemApi;
using NationalInstruments.SystemsManagement;
using NationalInstruments.SystemsManagement.SystemsManagementMessages;
using Newtonsoft.Json.Linq;
using Xunit;
using HttpMethod = NationalInstruments.Skyline.SkylineMessageLibrary.HttpMessages.HttpMethod;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Tests.SystemsManagement
{
    /// <summary>
    /// The service learning systems and their assets from the systems management stand-in
    /// (host/systems.json): the sync at start, minion and job events, the three broadcasts and the
    /// salt runner, each seen through the HTTP answers.
    /// </summary>
    [Collection(ServiceCollection.Name)]
    public class SystemsManagementTests
    {
        /// <summary>
        /// Asset identifiers in the semicolon-separated form the asset routes take as their id.
        /// </summary>
        private const string Smu = "31252;01F2A3B4;4243;1";
        private const string Daq = "30227;01D9C8E2;4243;2";
        /// <summary>
        /// The systemConnection value expected for an asset whose system was connected during the
        /// start sync.
        /// </summary>
        private const string Connected = "CONNECTED_UPDATE_SUCCESSFUL";

        private readonly ServiceFixture _service;

        public SystemsManagementTests(ServiceFixture service)
        {
            _service = service;
        }

        /// <summary>
        /// Polls GET niapm/v1/assets/{id} until the asset satisfies the condition or about ten
        /// seconds pass; gives the last asset read (null if none).
        /// </summary>
        private JObject PollAsset(string id, Func<JObject, bool> condition)
        {
            JObject asset = null;
            // 100 attempts with 100 ms sleeps give the roughly ten-second limit.
            for (var attempt = 0; attempt < 100; attempt++)
            {
                var response = _service.Send(HttpMethod.HttpGet, "niapm/v1/assets/" + id);
                // Because of short-circuiting, asset is reassigned only on a 200 answer, so a
                // non-OK answer leaves the previous read in place. On timeout the last read comes
                // back even though the condition failed, which is why callers assert again.
                if (response.StatusCode == HttpStatusCode.OK && condition(asset = JObject.Parse(ServiceFixture.Text(response))))
                {
                    break;
                }

                Thread.Sleep(100);
            }

            return asset;
        }

        [Fact]
        public void TheSyncAtStartStoresTheSystemsAssetsAndTheirLocationHistory()
        {
            // A condition that always holds waits only until the asset exists.
            var smu = PollAsset(Smu, asset => true);
            var daq = PollAsset(Daq, asset => true);

            Assert.Equal(Connected, (string)smu["location"]["state"]["systemConnection"]);
            Assert.Equal("DISCONNECTED", (string)daq["location"]["state"]["systemConnection"]);
            // Asks for the location history as a CSV download. The row checked below holds the
            // system, resource URI, chassis, slot and presence.
            var report = _service.Send(HttpMethod.HttpPost, $"niapm/v1/assets/{Smu}/history/query-location",
                $"{{\"id\":\"{Smu}\",\"responseFormat\":\"CSV\",\"destination\":\"DOWNLOAD\"}}");
            Assert.Contains(",lab-pxi-01,pxi/PXI1Slot2,PXI1,2,Present", ServiceFixture.Text(report));
        }

        [Fact]
        public void AMinionUpdatedForAConnectionChangeChangesTheAssetsSystemConnection()
        {
            // Waits for the DAQ to be stored first, so the later poll starts from its synced
            // DISCONNECTED state.
            PollAsset(Daq, asset => true);
            try
            {
                // Connecting rather than Connected: no refresh job then, so the state seen is the
                // one the connection update wrote.
                _service.SystemsManagement.SetConnectionState("bench-pc-02", ConnectionState.Connecting);
                _service.SystemsManagement.PublishMinionUpdated("bench-pc-02", UpdatableMinionProperty.ConnectionInfo);

                var daq = PollAsset(Daq, asset => (string)asset["location"]["state"]["systemConnection"] != "DISCONNECTED");
                Assert.Equal("CONNECTED_UPDATE_PENDING", (string)daq["location"]["state"]["systemConnection"]);
            }
            finally
            {
                // Puts the system back to disconnected and waits for the asset to show it again,
                // so later tests do not see the changed connection.
                _service.SystemsManagement.SetConnectionState("bench-pc-02", ConnectionState.Disconnected);
                _service.SystemsManagement.PublishMinionUpdated("bench-pc-02", UpdatableMinionProperty.ConnectionInfo);
                PollAsset(Daq, asset => (string)asset["location"]["state"]["systemConnection"] == "DISCONNECTED");
            }
        }

        [Fact]
        public void ACompletedSelfCalibrationJobRecordsTheCalibration()
        {
            // The new date is one day after the stored one, so the poll can tell the new write
            // from the old value.
            var before = PollAsset(Smu, asset => true)["selfCalibration"]["date"].Value<DateTime>();
            var calibrated = before.AddDays(1);
            try
            {
                // Slot 2 of lab-pxi-01 is where the location report places the SMU.
                _service.SystemsManagement.SetResourceProperty("lab-pxi-01", "pxi/PXI1Slot2", AttributeTag.CalIntLastTime, calibrated);
                _service.SystemsManagement.PublishJobCompleted("selfcal-lab-pxi-01-smu1");

                var smu = PollAsset(Smu, asset => asset["selfCalibration"]["date"].Value<DateTime>() == calibrated);
                Assert.Equal(calibrated, smu["selfCalibration"]["date"].Value<DateTime>());
                // Besides the asset's own date, the calibration history must gain a
                // SELF_CALIBRATION entry with the new date.
                var history = JObject.Parse(ServiceFixture.Text(_service.Send(HttpMethod.HttpGet, $"niapm/v1/assets/{Smu}/history/calibration")));
                Assert.Contains(calibrated, history["calibrationHistory"].Where(entry => (string)entry["calibrationType"] == "SELF_CALIBRATION")
                    .Select(entry => entry["date"].Value<DateTime>()));
            }
            finally
            {
                // Sets the property back to a fixed time so the value changed here does not carry
                // over into later reads.
                _service.SystemsManagement.SetResourceProperty("lab-pxi-01", "pxi/PXI1Slot2", AttributeTag.CalIntLastTime, new DateTime(2026, 11, 20, 9, 30, 0, DateTimeKind.Utc));
            }
        }

        [Fact]
        public void TheCalibrationBroadcastChangesTheTemperaturesAndTheSelfCalibration()
        {
            // One hour after the stored date, so the poll can spot the broadcast's write.
            var calibrated = PollAsset(Smu, asset => true)["selfCalibration"]["date"].Value<DateTime>().AddHours(1);
            // Model, vendor and serial match the Smu identifier, which tells the service which
            // stored asset to update.
            var asset = new AssetData
            {
                ModelNumber = 31252, VendorNumber = 4243, SerialNumber = "01F2A3B4", BusType = BusType.PciPxi,
                TemperatureInfo = { new TemperatureData { Name = "Board", Reading = 36.4 } },
                SupportsSelfCalibration = true,
                SelfCalibrationEntry = new SelfCalibrationData { Date = DateTimeUtilities.DateTimeToSerializedSysApiString(calibrated) }
            };

            _service.Client.PublishBroadcast(new AssetPerformanceManagementMinionCalibrationUpdatedBroadcast("lab-pxi-01", new List<AssetData> { asset }, 1));

            // The poll waits only on the date. The temperature is checked after it, from the same
            // read.
            var smu = PollAsset(Smu, a => a["selfCalibration"]["date"].Value<DateTime>() == calibrated);
            Assert.Equal(calibrated, smu["selfCalibration"]["date"].Value<DateTime>());
            Assert.Equal(36.4, (double)smu["temperatureSensors"][0]["reading"]);
        }

        [Fact]
        public void TheAssetsBroadcastStoresTheAssetsItCarries()
        {
            // This asset is read back by an identifier that ends in 2 for the "Usb" bus type.
            var identification = new AssetIdentification
            {
                ModelNumber = 30226, ModelName = "USB-6343", SerialNumber = "0BEAC0N1", VendorNumber = 4243,
                VendorName = "National Instruments", BusType = "Usb"
            };
            var properties = new List<Property> { new Property("AssetName", "Beacon DAQ"), new Property("FirmwareVersion", "2.1") };

            _service.Client.PublishBroadcast(new AssetPerformanceManagementMinionAssetsUpdatedBroadcast("bench-pc-02",
                new List<AssetUpdateProperties> { new AssetUpdateProperties { AssetIdentification = identification, Properties = properties } }, 1));

            var asset = PollAsset("30226;0BEAC0N1;4243;2", a => true);
            // Through the null-conditional chain, an asset that never appears becomes three nulls,
            // so the assertion fails instead of throwing.
            Assert.Equal(new[] { "Beacon DAQ", "2.1", "bench-pc-02" },
                new[] { (string)asset?["name"], (string)asset?["firmwareVersion"], (string)asset?["location"]["minionId"] });
        }

        [Fact]
        public void TheMetadataBroadcastChangesTheKeywordsAndProperties()
        {
            const string chassis = "30530;01C5D3E7;4243;1";
            PollAsset(chassis, asset => true);
            // The update names the chassis by its resource URI on lab-pxi-01. The service has to
            // match it to the stored chassis asset.
            var update = new MetadataUpdate
            {
                ResourceIdentification = new ResourceIdentification { MinionId = "lab-pxi-01", ResourceUri = "chassis/PXI1" },
                Metadata = new Metadata { Keywords = new List<string> { "rack-3" }, Properties = new Dictionary<string, string> { { "Room", "B12" } } }
            };

            _service.Client.PublishBroadcast(new SystemsManagementMetadataUpdatedBroadcast(update));

            // Waits until the asset has at least one keyword. Before the broadcast is handled, the
            // list is empty.
            var asset = PollAsset(chassis, a => a["keywords"].HasValues);
            Assert.Equal(new[] { "rack-3" }, asset["keywords"].Values<string>());
            Assert.Equal("B12", (string)asset["properties"]["Room"]);
        }

        [Fact]
        public void PatchingAnAssetsMetadataSetsItOnItsSystemThroughTheSaltRunner()
        {
            const string path = "niapm/v1/assets/29744;01E6F7A8;4243;1/metadata";
            PollAsset("29744;01E6F7A8;4243;1", asset => true);
            try
            {
                var response = _service.Send(HttpMethod.HttpPatch, path, "{\"keywords\":[\"switch\"],\"properties\":{\"Bench\":\"7\"}}");

                Assert.Equal(HttpStatusCode.NoContent, response.StatusCode);
                // The metadata is read from the systems-management side rather than through the
                // service, which shows the PATCH reached the system itself.
                var metadata = _service.SystemsManagement.GetResourceMetadata("lab-pxi-01", "pxi/PXI1Slot3");
                Assert.Equal(new[] { "switch" }, metadata.Keywords);
                Assert.Equal("7", metadata.Properties["Bench"]);

                // Keywords that are all invalid change none of the system's keywords.
                _service.Send(HttpMethod.HttpPatch, path, "{\"keywords\":[\"\"],\"properties\":{\"Bench\":\"8\"}}");
                metadata = _service.SystemsManagement.GetResourceMetadata("lab-pxi-01", "pxi/PXI1Slot3");
                Assert.Equal(new[] { "switch" }, metadata.Keywords);
                Assert.Equal("8", metadata.Properties["Bench"]);
            }
            finally
            {
                // Clears the keywords and properties again so other tests find the resource
                // without them.
                _service.Send(HttpMethod.HttpPatch, path, "{\"keywords\":[],\"properties\":{}}");
            }
        }

        /// <summary>
        /// The strategies the running service chose from, as its communicator registered them.
        /// </summary>
        private IEnumerable<BaseMinionUpdatedStrategy> RegisteredStrategies()
        {
            // The field names are private to the service. If one is renamed, GetField returns null
            // and this helper throws.
            const BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Instance;
            var communicator = typeof(AssetPerformanceManagementService).GetField("_systemsManagementCommunicator", flags).GetValue(_service.Host.Service);
            return (IEnumerable<BaseMinionUpdatedStrategy>)typeof(SystemsManagementCommunicator).GetField("_assetUpdateStrategiesList", flags).GetValue(communicator);
        }

        [Theory]
        [InlineData("ConnectionInfo", nameof(ConnectionInfoUpdatedStrategy))]
        [InlineData("PropertyBag", nameof(PropertyBagUpdatedStrategy))]
        [InlineData("Grains", nameof(GrainsUpdatedStrategy))]
        [InlineData("PropertyBag,ConnectionInfo", nameof(ConnectionInfoAndPropertyBagUpdatedStrategy))]
        [InlineData("ConnectionInfo,Grains", nameof(ConnectionInfoAndGrainsUpdatedStrategy))]
        [InlineData("Grains,PropertyBag", nameof(PropertyBagAndGrainsUpdatedStrategy))]
        [InlineData("ConnectionInfo,PropertyBag,Grains", nameof(AllPropertiesUpdatedStrategy))]
        public void EachMixOfChangedPropertiesGoesToExactlyOneStrategy(string changed, string strategy)
        {
            // The names are parsed as enum members, so their order in the string makes no
            // difference: "PropertyBag,ConnectionInfo" is the same mix as
            // "ConnectionInfo,PropertyBag".
            var properties = changed.Split(',').Select(name => (UpdatableMinionProperty)Enum.Parse(typeof(UpdatableMinionProperty), name));
            var update = new MinionUpdatedEventArgs("lab-pxi-01", properties);

            // Exactly one registered strategy may accept each mix. Overlapping strategies, or a
            // mix that none accepts, both fail this assertion.
            Assert.Equal(new[] { strategy }, RegisteredStrategies().Where(s => s.SupportsUpdate(update)).Select(s => s.GetType().Name));
        }
    }
}
