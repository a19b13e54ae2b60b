/*
 * Tests the policies route of the shared running service: reading and patching the calibration
 * window, the broadcast an update sends, the calibration status the window drives, and how bad
 * bodies are rejected. Days and Patch read and write that one value through a RouteClient. Each
 * test that changes the value records it first and patches it back in a finally block, because the
 * service and its stored policy are shared across the collection. One test builds its own facade
 * over a test database, using a communicator whose message service is disposed before use.
 */
using System;
using System.Linq;
using System.Net;
using System.Threading;
using NationalInstruments.Skyline.AssetPerformanceManagement.Amqp;
using NationalInstruments.Skyline.AssetPerformanceManagement.Policies;
using NationalInstruments.Skyline.AssetPerformanceManagement.Policies.Model;
using NationalInstruments.Skyline.AssetPerformanceManagement.Tests.Repository;
using NationalInstruments.Skyline.AssetPerformanceManagement.Tests.Support;
using NationalInstruments.Skyline.MessageBus;
using NationalInstruments.Skyline.SkylineMessageLibrary.AssetPerformanceManagementMessages;
using Xunit;
using HttpMethod = NationalInstruments.Skyline.SkylineMessageLibrary.HttpMessages.HttpMethod;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Tests.Http
{
    /// <summary>
    /// The policy routes; each test leaves the policy as it found it.
    /// </summary>
    [Collection(ServiceCollection.Name)]
    public class PolicyRoutesTests
    {
        /// <summary>
        /// Asset route relative to niapm/v1, which RouteClient prefixes; the window test adds a
        /// calibration to this asset and deletes it again.
        /// </summary>
        private const string Dell = "assets/Precision%203660;7XK2QD3;Dell;0";

        private readonly ServiceFixture _service;
        private readonly RouteClient _client;

        public PolicyRoutesTests(ServiceFixture service)
        {
            _service = service;
            _client = new RouteClient(service);
        }

        private int Days()
        {
            // Reads the window from the GET policies answer; Get also asserts a 200 status.
            return (int)_client.Get("policies")["calibrationPolicy"]["daysForApproachingCalibrationDueDate"];
        }

        private void Patch(int days)
        {
            // Patches only the calibration window and expects 204 No Content; days is concatenated
            // into the JSON as a bare integer.
            _client.Send(HttpMethod.HttpPatch, "policies", "{\"calibrationPolicy\":{\"daysForApproachingCalibrationDueDate\":" + days + "}}", HttpStatusCode.NoContent);
        }

        [Fact]
        public void UpdatesThePolicyAndBroadcastsTheNewWindow()
        {
            var original = Days();
            var broadcast = new ManualResetEventSlim();
            int? broadcastDays = null;
            // Registered before the patch so the broadcast cannot arrive unobserved; the callback
            // records the broadcast value and releases the waiting thread.
            _service.Client.RegisterCallback(typeof(AssetPerformanceManagementCalibrationPolicyUpdatedBroadcast), message =>
            {
                broadcastDays = message.ToMessage<AssetPerformanceManagementCalibrationPolicyUpdatedBroadcast>().CalibrationPolicy.DaysForApproachingCalibrationDueDate;
                broadcast.Set();
            });
            try
            {
                // original + 1 always differs from the stored value, so both the read-back and the
                // broadcast show that this patch took effect.
                Patch(original + 1);

                Assert.Equal(original + 1, Days());
                // Wait returns false on timeout, which fails the test instead of hanging it.
                Assert.True(broadcast.Wait(ServiceFixture.TimeoutMilliseconds));
                Assert.Equal(original + 1, broadcastDays);
            }
            finally
            {
                // Unregistered before restoring, so the broadcast from the restoring patch reaches
                // no callback of a finished test.
                _service.Client.UnregisterCallback(typeof(AssetPerformanceManagementCalibrationPolicyUpdatedBroadcast));
                Patch(original);
            }
        }

        [Fact]
        public void TheWindowDecidesWhenAnAssetApproachesItsCalibrationDueDate()
        {
            var original = Days();
            // Due in about a month.
            var date = DateTime.UtcNow.Date.AddMonths(-11);
            // The date is 11 months ago with a 12-month interval, so the next date is about 30
            // days away: inside a 45-day window and outside a 20-day one.
            var body = "{'externalCalibration':{'date':'" + date.ToString("o") + "','recommendedInterval':12,'nextRecommendedDate':'" + date.AddMonths(12).ToString("o") + "','temperatureSensors':[{'reading':22}]}}";
            _client.Post(Dell + "/history/calibration", body, HttpStatusCode.Created);
            try
            {
                Patch(45);
                // With about 30 days left, a 45-day window gives the approaching status and a
                // 20-day window gives OK, so the reported status follows the current window.
                Assert.Equal("APPROACHING_RECOMMENDED_DUE_DATE", (string)_client.Get(Dell)["calibrationStatus"]);
                Patch(20);
                Assert.Equal("OK", (string)_client.Get(Dell)["calibrationStatus"]);
            }
            finally
            {
                Patch(original);
                // The added entry is found again by its date because the post's answer is not
                // kept; First throws if no entry has that date.
                var id = (string)_client.Get(Dell + "/history/calibration")["calibrationHistory"].First(entry => (DateTime)entry["date"] == date)["id"];
                _client.Post(Dell + "/history/delete-calibrations", "{\"calibrationIds\":[\"" + id + "\"]}");
            }
        }

        [Fact]
        public void APolicyStoredWhenTheBroadcastFailsIsUpdated()
        {
            var database = new TestDatabase();
            var store = database.Factory.GetOrCreateServicePolicyDataStore(database.Settings, TestDatabase.Logger);
            var messageService = new MessageService("Tests_Policies");
            var communicator = new AmqpServiceCommunicator(messageService.CreateWorkSubscriber(), null, messageService);
            // Disposing the message service before the facade publishes makes the update broadcast
            // fail.
            messageService.Dispose();
            var facade = new ServicePolicyFacade(new AmqpPublisher(communicator, TestDatabase.Logger), store, TestDatabase.Logger);

            // The update still reports success and the store holds 45, so storing the policy does
            // not depend on the broadcast.
            Assert.True(facade.UpdateServicePolicy(new ServicePolicy(new CalibrationPolicy(45))));
            Assert.Equal(45, store.GetDaysForApproachingCalibrationDueDate());
        }

        /// <summary>
        /// Windows of 0 and 732 days are invalid requests, a body without calibrationPolicy fails
        /// the update, and truncated JSON cannot be parsed; each case has its own error name.
        /// </summary>
        [Theory]
        [InlineData("{'calibrationPolicy':{'daysForApproachingCalibrationDueDate':0}}", "AssetPerformanceManagement.InvalidRequestForUpdateServicePolicy")]
        [InlineData("{'calibrationPolicy':{'daysForApproachingCalibrationDueDate':732}}", "AssetPerformanceManagement.InvalidRequestForUpdateServicePolicy")]
        [InlineData("{}", "AssetPerformanceManagement.UpdateServicePolicyFailed")]
        [InlineData("{'calibrationPolicy':", "WebServices.MalformedJsonRequestBody")]
        public void APolicyTheFacadeRejectsIsAnswered400AndNotStored(string body, string error)
        {
            var original = Days();

            var answer = _client.Send(HttpMethod.HttpPatch, "policies", body, HttpStatusCode.BadRequest);

            Assert.Equal(error, (string)answer["error"]["name"]);
            // A rejected patch leaves the stored window unchanged.
            Assert.Equal(original, Days());
        }
    }
}
