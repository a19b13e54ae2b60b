// Stand-in for the message bus library's queue subscriber (NationalInstruments.Skyline.MessageBus).
using System;
using System.Collections.Concurrent;
using NationalInstruments.Skyline.MessageBus.Interfaces;
using RabbitMQ.Client;
using RabbitMQ.Client.Events;

namespace NationalInstruments.Skyline.MessageBus
{
    /// <summary>
    /// One AMQP queue with callbacks keyed by message type. Registering a callback binds the queue
    /// to the <see cref="MessageService.ExchangeName"/> exchange with the type's name as routing
    /// key, so requests and broadcasts of that type reach it; responses and routed messages reach
    /// it through the default exchange, by the queue's name. Each type's callback runs on a thread
    /// of its own (see <see cref="CallbackDispatcher"/>), never on the RabbitMQ consumer thread.
    /// Made by <see cref="MessageService"/>: its instance queue (<see cref="MessageService.Subscriber"/>)
    /// and work queues (<see cref="MessageService.CreateWorkSubscriber"/>).
    /// </summary>
    internal sealed class MessageSubscriber : IMessageSubscriber, IDisposable
    {
        private readonly IModel _channel;
        private readonly object _channelLock = new object();
        private readonly ConcurrentDictionary<string, CallbackDispatcher> _dispatchers =
            new ConcurrentDictionary<string, CallbackDispatcher>();
        private readonly Func<GenericMessage, bool> _responseHandler;
        private readonly ITraceLogger _traceLogger;
        private readonly TracePoint _tracePoint;
        private bool _disposed;

        /// <summary>
        /// Declares the queue on its own channel and starts consuming it.
        /// </summary>
        /// <param name="connection">The connection of the owning message service.</param>
        /// <param name="queueName">The queue's name.</param>
        /// <param name="exclusive">True for an instance queue: only this connection uses it.</param>
        /// <param name="traceLogger">Where delivery problems are written.</param>
        /// <param name="responseHandler">Offered every arriving message first; when it returns
        /// true the message was an awaited response and no callback gets it. May be null.</param>
        internal MessageSubscriber(
            IConnection connection, string queueName, bool exclusive, ITraceLogger traceLogger,
            Func<GenericMessage, bool> responseHandler)
        {
            QueueName = queueName;
            _traceLogger = traceLogger;
            _tracePoint = traceLogger.MakeTracePoint("MessageBusDelivery");
            _responseHandler = responseHandler;

            _channel = connection.CreateModel();
            _channel.QueueDeclare(queueName, durable: false, exclusive: exclusive, autoDelete: true, arguments: null);
            var consumer = new EventingBasicConsumer(_channel);
            consumer.Received += OnReceived;
            _channel.BasicConsume(queueName, autoAck: true, consumer: consumer);
        }

        /// <summary>
        /// The name of the queue.
        /// </summary>
        public string QueueName { get; }

        /// <summary>
        /// Sets the callback for a message type, replacing any earlier one, and binds the queue to
        /// the exchange with the type's name.
        /// </summary>
        public void RegisterCallback(Type messageType, Action<GenericMessage> callback)
        {
            if (messageType == null)
            {
                throw new ArgumentNullException(nameof(messageType));
            }

            if (callback == null)
            {
                throw new ArgumentNullException(nameof(callback));
            }

            var typeName = messageType.Name;
            var dispatcher = _dispatchers.GetOrAdd(typeName, name => new CallbackDispatcher(QueueName, name, _traceLogger));
            dispatcher.Callback = callback;
            RunOnChannel(channel => channel.QueueBind(QueueName, MessageService.ExchangeName, typeName, null), "bind", typeName);
        }

        /// <summary>
        /// Removes the callback of a message type and unbinds the queue from the exchange for it.
        /// Messages of that type that arrive later are dropped.
        /// </summary>
        public void UnregisterCallback(Type messageType)
        {
            if (messageType == null)
            {
                throw new ArgumentNullException(nameof(messageType));
            }

            var typeName = messageType.Name;
            if (_dispatchers.TryGetValue(typeName, out var dispatcher))
            {
                dispatcher.Callback = null;
            }

            RunOnChannel(channel => channel.QueueUnbind(QueueName, MessageService.ExchangeName, typeName, null), "unbind", typeName);
        }

        /// <summary>
        /// Stops consuming, closes the channel (the broker deletes the queue once no instance
        /// consumes it) and stops the callback threads.
        /// </summary>
        public void Dispose()
        {
            lock (_channelLock)
            {
                if (_disposed)
                {
                    return;
                }

                _disposed = true;
                try
                {
                    if (_channel.IsOpen)
                    {
                        _channel.Close();
                    }
                }
                catch (Exception e)
                {
                    _traceLogger.Log(_tracePoint, $"Closing the channel of {QueueName} failed: {e.Message}");
                }

                _channel.Dispose();
            }

            foreach (var dispatcher in _dispatchers.Values)
            {
                dispatcher.Dispose();
            }
        }

        private void RunOnChannel(Action<IModel> action, string what, string typeName)
        {
            lock (_channelLock)
            {
                if (_disposed)
                {
                    throw new ObjectDisposedException(nameof(MessageSubscriber), $"The subscriber of {QueueName} is disposed.");
                }

                try
                {
                    action(_channel);
                }
                catch (Exception e)
                {
                    throw new SkylineException($"Could not {what} queue {QueueName} for {typeName}: {e.Message}", e);
                }
            }
        }

        /// <summary>
        /// Runs on the RabbitMQ consumer thread: hands awaited responses to their waiter and every
        /// other message to the callback thread of its type; never throws.
        /// </summary>
        private void OnReceived(object sender, BasicDeliverEventArgs delivery)
        {
            try
            {
                var message = AmqpMessageConverter.ToGenericMessage(delivery);
                if (_responseHandler != null && _responseHandler(message))
                {
                    return;
                }

                if (message.MessageType != null && _dispatchers.TryGetValue(message.MessageType, out var dispatcher))
                {
                    dispatcher.Post(message);
                }
                else
                {
                    _traceLogger.Log(_tracePoint, $"No callback for {message.MessageType} on {QueueName}; message dropped.");
                }
            }
            catch (Exception e)
            {
                _traceLogger.Error($"A message on {QueueName} could not be read: {e}");
            }
        }
    }
}
