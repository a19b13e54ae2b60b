using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NationalInstruments.Skyline.AssetPerformanceManagement.Errors;
using NationalInstruments.Skyline.AssetPerformanceManagement.FileIngestion;
using NationalInstruments.Skyline.AssetPerformanceManagement.Tests.Support;
using NationalInstruments.Skyline.FileIngestion.FileIngestionMessages;
using NationalInstruments.Skyline.FileIngestion.StandIn;
using NationalInstruments.Skyline.MessageBus;
using RabbitMQ.Client;
using RabbitMQ.Client.Events;
using Xunit;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Tests.FileIngestion
{
    /// <summary>
    /// The sender's packet rules with small packets, against the fixture's file ingestion stand-in,
    /// which refuses a file whose packets come out of order.
    /// </summary>
    [Collection(ServiceCollection.Name)]
    public class FileIngestionSenderTests
    {
        private readonly ServiceFixture _service;

        public FileIngestionSenderTests(ServiceFixture service)
        {
            _service = service;
        }

        private FileIngestionSender Sender(int packetSize, int timeout)
        {
            return new FileIngestionSender("Tests_FileUploader", packetSize, timeout, _service.Client.TraceLogger);
        }

        [Theory]
        [InlineData(47, 2)] // 23 full packets, status-checked at 0, 10 and 20, and a last one of 1 byte
        [InlineData(12, 4)] // an exact multiple: 3 full packets and an empty last one
        public void TheFileArrivesWhole(int size, int packetSize)
        {
            var data = Enumerable.Range(1, size).Select(i => (byte)i).ToArray();
            var name = Guid.NewGuid() + ".bin";
            using (var sender = Sender(packetSize, ServiceFixture.TimeoutMilliseconds))
            {
                var error = sender.SendFile(data, name, new Dictionary<string, string> { { FileIngestionStandIn.NameProperty, name } }, out var id);

                Assert.Null(error);
                Assert.False(string.IsNullOrEmpty(id));
            }

            Assert.Equal(data, File.ReadAllBytes(Path.Combine(_service.FileIngestion.Folder, name)));
        }

        private static readonly ErrorCode PacketRefused = ErrorCode.Register("Tests", nameof(PacketRefused), "The packet is refused.");

        /// <summary>
        /// Sends 10 bytes in packets of 4 to a fake file ingestion service alone, which gives the
        /// id "fake" and never completes. Every file ingestion stand-in on this virtual host (the
        /// fixture's) consumes the shared work queue and would complete the file. A consumer of
        /// higher priority on that queue gets every request while it lives and drops them, so only
        /// the fake answers; the packets come to its queue, where onPacket may answer them.
        /// </summary>
        private Error SendToAFake(Action<MessageService, GenericMessage> onPacket, out string id)
        {
            var uri = Environment.GetEnvironmentVariable(MessageService.BrokerUriVariable);
            var factory = new ConnectionFactory { Uri = new Uri(string.IsNullOrWhiteSpace(uri) ? MessageService.DefaultBrokerUri : uri) };
            using (var connection = factory.CreateConnection())
            using (var channel = connection.CreateModel())
            using (var fake = new MessageService("Tests_FileIngestion"))
            using (var sender = Sender(4, 500))
            {
                channel.QueueDeclare(FileIngestionStandIn.ServiceName, false, false, true, null);
                channel.BasicConsume(new EventingBasicConsumer(channel), FileIngestionStandIn.ServiceName, true,
                    arguments: new Dictionary<string, object> { { "x-priority", 10 } });
                fake.RegisterCallback(typeof(FileSendRequest), m => fake.PublishResponse(new FileSendResponse(m.ToFileSendRequest(), "fake")));
                fake.RegisterCallback(typeof(FilePacketRoutedMessage), m => onPacket(fake, m));

                return sender.SendFile(new byte[10], "fake.bin", new Dictionary<string, string>(), out id);
            }
        }

        [Fact]
        public void WithoutACompletionTheSendTimesOut()
        {
            // Each packet sent synchronously is confirmed.
            var error = SendToAFake((fake, packet) =>
            {
                if (!string.IsNullOrEmpty(packet.Header.CorrelationId))
                {
                    fake.PublishResponse(new FilePacketResponse(packet.ToFilePacketRoutedMessage()));
                }
            }, out var id);

            Assert.Equal("fake", id);
            Assert.Equal(AssetPerformanceManagementServiceErrorCodes.FileUploadTimedOut.NumericCode, error?.Code);
        }

        [Fact]
        public void APacketTheServiceRefusesFailsTheSend()
        {
            var error = SendToAFake((fake, packet) => fake.PublishResponse(new FilePacketResponse(packet.ToFilePacketRoutedMessage(), new Error(PacketRefused))), out _);

            Assert.Equal("Tests." + nameof(PacketRefused), error?.Name);
        }
    }
}
