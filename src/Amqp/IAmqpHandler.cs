using System;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Amqp
{
    /// <summary>
    /// Answers the AMQP requests of this service for as long as it is not disposed.
    /// </summary>
    internal interface IAmqpHandler : IDisposable
    {
    }
}
