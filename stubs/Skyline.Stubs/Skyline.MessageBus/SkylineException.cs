// Stand-in for the message bus library's exception (NationalInstruments.Skyline.MessageBus).
using System;

namespace NationalInstruments.Skyline.MessageBus
{
    /// <summary>
    /// Thrown by the bus when a message cannot be sent or received.
    /// </summary>
    public class SkylineException : Exception
    {
        public SkylineException(string message, Exception innerException = null)
            : base(message, innerException)
        {
        }
    }
}
