using System;
using NationalInstruments.Skyline.SkylineMessageLibrary.HttpMessages;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Http
{
    /// <summary>
    /// Defines how an instance of the AssetPerformanceManagementHttpController interface should handle http requests.
    /// </summary>
    internal interface IAssetPerformanceManagementHttpController : IDisposable
    {
        /// <summary>
        /// Handles the HTTP request.
        /// </summary>
        /// <param name="incomingMessage">The incoming message.</param>
        void HandleHttpRequest(HttpRequest incomingMessage);
    }
}
