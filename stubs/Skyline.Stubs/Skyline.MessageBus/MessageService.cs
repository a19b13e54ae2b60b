// Stand-in for the message bus library's connection to the bus (NationalInstruments.Skyline.MessageBus).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using NationalInstruments.Skyline.MessageBus.Interfaces;
using RabbitMQ.Client;
using RabbitMQ.Client.Events;

namespace NationalInstruments.Skyline.MessageBus
{
    /// <summary>
    /// A connection to the message bus, over a RabbitMQ broker. The broker's address comes from the
    /// environment variable <see cref="BrokerUriVariable"/>, default <see cref="DefaultBrokerUri"/>.
    /// <para>Routing: requests and broadcasts are published to the topic exchange
    /// <see cref="ExchangeName"/> with the message type's name as routing key, and reach every queue
    /// that registered a callback for that type (a service's work queue, shared by its instances, or
    /// an instance queue). Responses and routed messages go through the default exchange straight to
    /// the queue named by Header.Target. Each message service has its own exclusive instance queue,
    /// <see cref="Subscriber"/>; its name is the Origin of everything it sends, so answers come back
    /// to it. See <see cref="AmqpMessageConverter"/> for how the header travels.</para>
    /// </summary>
    public class MessageService : IDisposable
    {
        /// <summary>
        /// The topic exchange of requests and broadcasts.
        /// </summary>
        public const string ExchangeName = "skyline";

        /// <summary>
        /// The environment variable that holds the broker address, e.g.
        /// amqp://guest:guest@127.0.0.1:5672/.
        /// </summary>
        public const string BrokerUriVariable = "SKYLINE_AMQP_URI";

        /// <summary>
        /// The broker address used when <see cref="BrokerUriVariable"/> is not set.
        /// </summary>
        public const string DefaultBrokerUri = "amqp://guest:guest@127.0.0.1:5672/";

        private static readonly TimeSpan ConfirmTimeout = TimeSpan.FromSeconds(10);

        private readonly IConnection _connection;
        private readonly MessageSubscriber _instanceSubscriber;
        private readonly List<MessageSubscriber> _workSubscribers = new List<MessageSubscriber>();
        private readonly ConcurrentDictionary<string, PendingResponse> _pendingResponses =
            new ConcurrentDictionary<string, PendingResponse>();
        private readonly ConcurrentDictionary<string, bool> _returnedMessageIds = new ConcurrentDictionary<string, bool>();
        private readonly object _publishLock = new object();
        private readonly string _serviceName;
        private IModel _publishChannel;
        private bool _disposed;

        /// <summary>
        /// Connects to the broker, declares the exchange and the instance queue and starts
        /// consuming it.
        /// </summary>
        /// <param name="serviceName">The service's name; it names the connection, the work queue and
        /// the start of the instance queue's name.</param>
        /// <exception cref="SkylineException">The broker cannot be reached.</exception>
        public MessageService(string serviceName)
        {
            if (string.IsNullOrEmpty(serviceName))
            {
                throw new ArgumentException("A service name is needed.", nameof(serviceName));
            }

            _serviceName = serviceName;
            TraceLogger = new TraceLogger(serviceName);
            var brokerUri = GetBrokerUri();
            try
            {
                var factory = new ConnectionFactory
                {
                    Uri = brokerUri,
                    AutomaticRecoveryEnabled = true,
                    TopologyRecoveryEnabled = true
                };
                _connection = factory.CreateConnection(serviceName);
                using (var channel = _connection.CreateModel())
                {
                    channel.ExchangeDeclare(ExchangeName, ExchangeType.Topic, durable: false, autoDelete: false, arguments: null);
                }

                _instanceSubscriber = new MessageSubscriber(
                    _connection, $"{serviceName}.{Guid.NewGuid():N}", true, TraceLogger, TryCompleteResponse);
            }
            catch (Exception e)
            {
                _connection?.Dispose();
                throw new SkylineException(
                    $"Could not connect service {serviceName} to the message bus at {brokerUri.Host}:{brokerUri.Port}: {e.Message}", e);
            }
        }

        /// <summary>
        /// The console trace logger of the service.
        /// </summary>
        public ITraceLogger TraceLogger { get; }

        /// <summary>
        /// This instance's own exclusive queue: responses and routed messages arrive here, and
        /// callbacks registered on it get requests and broadcasts of their type, every instance its
        /// own copy.
        /// </summary>
        public IMessageSubscriber Subscriber => _instanceSubscriber;

        /// <summary>
        /// The name of the instance queue; the Origin of every message this service sends.
        /// </summary>
        public string InstanceQueueName => _instanceSubscriber.QueueName;

        /// <summary>
        /// Opens the service's work queue, named after the service and shared by all its instances:
        /// a request of a type registered on it goes to one instance only. The queue is not durable
        /// and goes away when no instance consumes it.
        /// </summary>
        /// <exception cref="SkylineException">The queue cannot be declared.</exception>
        public IMessageSubscriber CreateWorkSubscriber()
        {
            lock (_workSubscribers)
            {
                ThrowIfDisposed();
                try
                {
                    var subscriber = new MessageSubscriber(_connection, _serviceName, false, TraceLogger, null);
                    _workSubscribers.Add(subscriber);
                    return subscriber;
                }
                catch (Exception e)
                {
                    throw new SkylineException($"Could not open the work queue {_serviceName}: {e.Message}", e);
                }
            }
        }

        /// <summary>
        /// Registers a callback for a message type on the instance queue (<see cref="Subscriber"/>).
        /// </summary>
        public void RegisterCallback(Type messageType, Action<GenericMessage> callback)
        {
            Subscriber.RegisterCallback(messageType, callback);
        }

        /// <summary>
        /// Removes the callback for a message type from the instance queue.
        /// </summary>
        public void UnregisterCallback(Type messageType)
        {
            Subscriber.UnregisterCallback(messageType);
        }

        /// <summary>
        /// Sends a message and waits for its response: sets the Origin to this instance's queue and
        /// a new CorrelationId, publishes it (a routed message or response to its Target, anything
        /// else to the exchange by type) and waits up to the timeout for the message with that
        /// CorrelationId to arrive on the instance queue.
        /// </summary>
        /// <returns>The response, or null when none came within the timeout.</returns>
        /// <exception cref="SkylineException">The message cannot be published.</exception>
        public GenericMessage PublishSynchronousMessage(Message message, int timeoutMilliseconds)
        {
            if (message == null)
            {
                throw new ArgumentNullException(nameof(message));
            }

            ThrowIfDisposed();
            var header = PrepareHeader(message);
            header.CorrelationId = Guid.NewGuid().ToString();
            var pending = new PendingResponse(header.MessageType);
            _pendingResponses[header.CorrelationId] = pending;
            try
            {
                if (message is RoutedMessage || message is ResponseMessage)
                {
                    PublishToQueue(message, false);
                }
                else
                {
                    PublishToExchange(message);
                }

                return pending.Task.Wait(Math.Max(0, timeoutMilliseconds)) ? pending.Task.Result : null;
            }
            finally
            {
                _pendingResponses.TryRemove(header.CorrelationId, out _);
            }
        }

        /// <summary>
        /// Sends a response to the instance that sent the request it was built from
        /// (Header.Target), with the request's CorrelationId. A response whose requester is gone is
        /// dropped by the broker.
        /// </summary>
        /// <exception cref="SkylineException">The response has no target or cannot be published.</exception>
        public void PublishResponse(ResponseMessage response)
        {
            if (response == null)
            {
                throw new ArgumentNullException(nameof(response));
            }

            ThrowIfDisposed();
            PrepareHeader(response);
            PublishToQueue(response, false);
        }

        /// <summary>
        /// Sends a message to the one instance queue named by its Header.Target.
        /// </summary>
        /// <param name="message">The message; its Origin is set to this instance's queue.</param>
        /// <param name="mandatory">True: wait until the broker has taken the message and throw
        /// when no queue of that name exists. False: send and forget.</param>
        /// <exception cref="SkylineException">The message has no target, cannot be published, or
        /// (mandatory) reached no queue.</exception>
        public void PublishRoutedMessage(Message message, bool mandatory)
        {
            if (message == null)
            {
                throw new ArgumentNullException(nameof(message));
            }

            ThrowIfDisposed();
            PrepareHeader(message);
            PublishToQueue(message, mandatory);
        }

        /// <summary>
        /// Sends a broadcast: every queue that registered a callback for its type gets a copy.
        /// </summary>
        /// <exception cref="SkylineException">The broadcast cannot be published.</exception>
        public void PublishBroadcast(Message message)
        {
            if (message == null)
            {
                throw new ArgumentNullException(nameof(message));
            }

            ThrowIfDisposed();
            var header = PrepareHeader(message);
            if (string.IsNullOrEmpty(header.CorrelationId))
            {
                header.CorrelationId = Guid.NewGuid().ToString();
            }

            PublishToExchange(message);
        }

        /// <summary>
        /// Closes the queues and the connection; waiting synchronous calls return null.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases the queues, the channels and the connection.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            lock (_publishLock)
            {
                if (_disposed)
                {
                    return;
                }

                _disposed = true;
            }

            if (!disposing)
            {
                return;
            }

            foreach (var pending in _pendingResponses.Values)
            {
                pending.TrySetResult(null);
            }

            lock (_workSubscribers)
            {
                foreach (var subscriber in _workSubscribers)
                {
                    subscriber.Dispose();
                }

                _workSubscribers.Clear();
            }

            _instanceSubscriber.Dispose();
            lock (_publishLock)
            {
                CloseQuietly(_publishChannel);
                _publishChannel = null;
            }

            try
            {
                _connection.Close(TimeSpan.FromSeconds(5));
            }
            catch (Exception e)
            {
                TraceLogger.Log(TraceLogger.MakeTracePoint("MessageBus"), $"Closing the connection failed: {e.Message}");
            }

            _connection.Dispose();
        }

        private static Uri GetBrokerUri()
        {
            var configured = Environment.GetEnvironmentVariable(BrokerUriVariable);
            return new Uri(string.IsNullOrWhiteSpace(configured) ? DefaultBrokerUri : configured.Trim());
        }

        private MessageHeader PrepareHeader(Message message)
        {
            var header = message.Header ?? (message.Header = new MessageHeader());
            if (string.IsNullOrEmpty(header.MessageType))
            {
                header.MessageType = message.GetType().Name;
            }

            header.Origin = InstanceQueueName;
            return header;
        }

        private void PublishToExchange(Message message)
        {
            Publish(message, ExchangeName, message.Header.MessageType, false);
        }

        private void PublishToQueue(Message message, bool mandatory)
        {
            var target = message.Header.Target;
            if (string.IsNullOrEmpty(target))
            {
                throw new SkylineException($"The {message.Header.MessageType} has no target to be sent to.");
            }

            Publish(message, string.Empty, target, mandatory);
        }

        private void Publish(Message message, string exchange, string routingKey, bool mandatory)
        {
            var body = System.Text.Encoding.UTF8.GetBytes(GenericMessage.FromMessage(message).Body);
            var messageId = Guid.NewGuid().ToString();
            lock (_publishLock)
            {
                ThrowIfDisposed();
                try
                {
                    var channel = GetPublishChannel();
                    var properties = AmqpMessageConverter.ToProperties(channel, message.Header, messageId);
                    channel.BasicPublish(exchange, routingKey, mandatory, properties, body);
                    if (!mandatory)
                    {
                        return;
                    }

                    // The broker returns an unroutable mandatory message before it confirms it, and
                    // both are handled in order on the connection's thread.
                    if (!channel.WaitForConfirms(ConfirmTimeout, out var timedOut) || timedOut)
                    {
                        throw new SkylineException($"The broker did not take the {message.Header.MessageType} for {routingKey}.");
                    }
                }
                catch (SkylineException)
                {
                    throw;
                }
                catch (Exception e)
                {
                    throw new SkylineException($"Could not publish the {message.Header.MessageType} to {routingKey}: {e.Message}", e);
                }
            }

            if (_returnedMessageIds.TryRemove(messageId, out _))
            {
                throw new SkylineException($"No queue {routingKey} took the {message.Header.MessageType}.");
            }
        }

        /// <summary>
        /// The channel that publishes; made again when the broker closed it. Call under the
        /// publish lock.
        /// </summary>
        private IModel GetPublishChannel()
        {
            if (_publishChannel == null || _publishChannel.IsClosed)
            {
                CloseQuietly(_publishChannel);
                _publishChannel = _connection.CreateModel();
                _publishChannel.ConfirmSelect();
                _publishChannel.BasicReturn += OnBasicReturn;
            }

            return _publishChannel;
        }

        private void OnBasicReturn(object sender, BasicReturnEventArgs returned)
        {
            var messageId = returned.BasicProperties?.MessageId;
            if (messageId != null)
            {
                _returnedMessageIds[messageId] = true;
            }
        }

        /// <summary>
        /// Offered every message arriving on the instance queue: completes the waiting synchronous
        /// call whose CorrelationId it carries (a message of the request's own type is not its
        /// response).
        /// </summary>
        private bool TryCompleteResponse(GenericMessage message)
        {
            var correlationId = message.Header.CorrelationId;
            if (correlationId == null || !_pendingResponses.TryGetValue(correlationId, out var pending) ||
                pending.RequestType == message.MessageType)
            {
                return false;
            }

            pending.TrySetResult(message);
            return true;
        }

        private void ThrowIfDisposed()
        {
            if (_disposed)
            {
                throw new ObjectDisposedException(nameof(MessageService), $"The message service of {_serviceName} is disposed.");
            }
        }

        private static void CloseQuietly(IModel channel)
        {
            if (channel == null)
            {
                return;
            }

            try
            {
                if (channel.IsOpen)
                {
                    channel.Close();
                }
            }
            catch (Exception)
            {
                // Already closing; nothing to release.
            }

            channel.Dispose();
        }
    }
}
