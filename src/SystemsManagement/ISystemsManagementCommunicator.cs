using System;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.SystemsManagement
{
    /// <summary>
    /// Keeps the asset store in step with systems management for as long as it is not disposed.
    /// </summary>
    internal interface ISystemsManagementCommunicator : IDisposable
    {
    }
}
