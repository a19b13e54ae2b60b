// Stand-in for the message bus library's subscriber interface (NationalInstruments.Skyline.MessageBus.Interfaces).
using System;

namespace NationalInstruments.Skyline.MessageBus.Interfaces
{
    /// <summary>
    /// A queue on the bus with callbacks keyed by message type.
    /// </summary>
    public interface IMessageSubscriber
    {
        void RegisterCallback(Type messageType, Action<GenericMessage> callback);

        void UnregisterCallback(Type messageType);
    }
}
