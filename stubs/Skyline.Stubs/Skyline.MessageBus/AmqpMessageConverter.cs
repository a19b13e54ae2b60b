// Stand-in for the message bus library's wire format (NationalInstruments.Skyline.MessageBus).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using RabbitMQ.Client;
using RabbitMQ.Client.Events;

namespace NationalInstruments.Skyline.MessageBus
{
    /// <summary>
    /// How a message travels over AMQP. The body is the message's JSON (UTF-8). The header travels
    /// in the basic properties: type = MessageType, correlation_id = CorrelationId, reply_to =
    /// Origin; the AMQP header <see cref="TargetHeader"/> holds the Target, and every other AMQP
    /// header is one of the header's Properties (string values). A message without a type property
    /// takes its routing key as its type, so a message published by hand to the exchange needs only
    /// the routing key and the JSON body.
    /// </summary>
    internal static class AmqpMessageConverter
    {
        /// <summary>
        /// The AMQP header that holds the header's Target.
        /// </summary>
        public const string TargetHeader = "skyline-target";

        /// <summary>
        /// Builds the basic properties that carry a header.
        /// </summary>
        public static IBasicProperties ToProperties(IModel channel, MessageHeader header, string messageId)
        {
            var properties = channel.CreateBasicProperties();
            properties.ContentType = "application/json";
            properties.ContentEncoding = "utf-8";
            properties.MessageId = messageId;
            properties.Type = header.MessageType;
            if (!string.IsNullOrEmpty(header.CorrelationId))
            {
                properties.CorrelationId = header.CorrelationId;
            }

            if (!string.IsNullOrEmpty(header.Origin))
            {
                properties.ReplyTo = header.Origin;
            }

            var headers = new Dictionary<string, object>();
            if (header.Properties != null)
            {
                foreach (var property in header.Properties)
                {
                    headers[property.Key] = property.Value ?? string.Empty;
                }
            }

            if (!string.IsNullOrEmpty(header.Target))
            {
                headers[TargetHeader] = header.Target;
            }

            properties.Headers = headers;
            return properties;
        }

        /// <summary>
        /// Reads a delivery into a generic message. The body is copied, so the message outlives the
        /// delivery.
        /// </summary>
        public static GenericMessage ToGenericMessage(BasicDeliverEventArgs delivery)
        {
            var properties = delivery.BasicProperties;
            var header = new MessageHeader
            {
                MessageType = string.IsNullOrEmpty(properties?.Type) ? delivery.RoutingKey : properties.Type,
                CorrelationId = properties?.CorrelationId,
                Origin = properties?.ReplyTo,
                Properties = new Dictionary<string, string>()
            };

            if (properties?.Headers != null)
            {
                foreach (var entry in properties.Headers)
                {
                    var value = HeaderValueToString(entry.Value);
                    if (entry.Key == TargetHeader)
                    {
                        header.Target = value;
                    }
                    else
                    {
                        header.Properties[entry.Key] = value;
                    }
                }
            }

            if (header.Target == null && string.IsNullOrEmpty(delivery.Exchange))
            {
                // Sent straight to a queue: the queue is the target.
                header.Target = delivery.RoutingKey;
            }

            var body = Encoding.UTF8.GetString(delivery.Body.ToArray());
            return new GenericMessage(header, string.IsNullOrWhiteSpace(body) ? "{}" : body);
        }

        private static string HeaderValueToString(object value)
        {
            switch (value)
            {
                case null:
                    return null;
                case byte[] bytes:
                    return Encoding.UTF8.GetString(bytes);
                case IFormattable formattable:
                    return formattable.ToString(null, CultureInfo.InvariantCulture);
                default:
                    return value.ToString();
            }
        }
    }
}
