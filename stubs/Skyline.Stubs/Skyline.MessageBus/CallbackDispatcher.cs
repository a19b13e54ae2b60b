// Stand-in for the message bus library's callback delivery (NationalInstruments.Skyline.MessageBus).
using System;
using System.Collections.Concurrent;
using System.Threading;
using NationalInstruments.Skyline.MessageBus.Interfaces;

namespace NationalInstruments.Skyline.MessageBus
{
    /// <summary>
    /// Runs the callback of one message type of one subscriber on a thread of its own, one message
    /// at a time and in arrival order, so a callback that waits (e.g. for a synchronous response)
    /// holds up neither the RabbitMQ consumer nor the callbacks of other types. An exception thrown
    /// by the callback is logged and the next message is delivered as usual.
    /// </summary>
    internal sealed class CallbackDispatcher : IDisposable
    {
        private readonly BlockingCollection<GenericMessage> _messages = new BlockingCollection<GenericMessage>();
        private readonly CancellationTokenSource _stop = new CancellationTokenSource();
        private readonly string _messageType;
        private readonly string _queueName;
        private readonly ITraceLogger _traceLogger;
        private readonly TracePoint _tracePoint;
        private volatile Action<GenericMessage> _callback;

        /// <summary>
        /// Starts the delivery thread for one message type of one queue.
        /// </summary>
        public CallbackDispatcher(string queueName, string messageType, ITraceLogger traceLogger)
        {
            _queueName = queueName;
            _messageType = messageType;
            _traceLogger = traceLogger;
            _tracePoint = traceLogger.MakeTracePoint("MessageBusCallback");
            var thread = new Thread(DeliverMessages)
            {
                IsBackground = true,
                Name = $"bus {queueName} {messageType}"
            };
            thread.Start();
        }

        /// <summary>
        /// The callback that gets the messages; null drops them.
        /// </summary>
        public Action<GenericMessage> Callback
        {
            get => _callback;
            set => _callback = value;
        }

        /// <summary>
        /// Queues a message for the callback.
        /// </summary>
        public void Post(GenericMessage message)
        {
            try
            {
                _messages.Add(message);
            }
            catch (InvalidOperationException)
            {
                // Disposed: the subscriber is closing and the message is dropped.
            }
        }

        /// <summary>
        /// Stops the delivery thread once the message being delivered is done; queued messages are dropped.
        /// </summary>
        public void Dispose()
        {
            _messages.CompleteAdding();
            _stop.Cancel();
        }

        private void DeliverMessages()
        {
            try
            {
                foreach (var message in _messages.GetConsumingEnumerable(_stop.Token))
                {
                    Deliver(message);
                }
            }
            catch (OperationCanceledException)
            {
                // Disposed.
            }
        }

        private void Deliver(GenericMessage message)
        {
            var callback = _callback;
            if (callback == null)
            {
                _traceLogger.Log(_tracePoint, $"No callback for {_messageType} on {_queueName}; message dropped.");
                return;
            }

            try
            {
                callback(message);
            }
            catch (Exception e)
            {
                _traceLogger.Error($"The callback for {_messageType} on {_queueName} failed: {e}");
            }
        }
    }
}
