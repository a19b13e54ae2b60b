/*
 * Turns three message-bus broadcasts into .NET events. Create checks the service and calls the
 * private constructor, which registers one callback per broadcast type on the service's
 * subscriber. Each handler converts the generic message to its typed broadcast, wraps it in the
 * matching event args, and raises the event inside that callback. Dispose unregisters the same
 * three message types so no further events are raised, and the _disposed flag makes repeated
 * Dispose calls do nothing.
 */
using System;
using NationalInstruments.Skyline.AssetPerformanceManagement.SystemsManagement.Monitoring.Core;
using NationalInstruments.Skyline.MessageBus;
using NationalInstruments.Skyline.SkylineMessageLibrary.AssetPerformanceManagementMessages;
using NationalInstruments.SystemsManagement.SystemsManagementMessages;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.SystemsManagement.Monitoring
{
    /// <summary>
    /// AssetMonitoringManager factory class.
    /// </summary>
    internal class AssetMonitoringManager : IAssetMonitoringManager
    {
        /// <summary>
        /// Set once cleanup has run, so a second Dispose call returns early instead of
        /// unregistering the callbacks again.
        /// </summary>
        private bool _disposed;

        /// <summary>
        /// Initializes a new instance of the <see cref="AssetMonitoringManager"/> class.
        /// </summary>
        /// <param name="messageService">The message bus service.</param>
        public static AssetMonitoringManager Create(MessageService messageService)
        {
            // Rejecting null here keeps the constructor from failing later with a
            // NullReferenceException when it registers callbacks through Service.Subscriber.
            if (messageService == null)
            {
                throw new ArgumentNullException(nameof(messageService));
            }

            return new AssetMonitoringManager(messageService);
        }

        /// <summary>
        /// Gets the message service instance.
        /// </summary>
        private MessageService Service { get; }

        /// <summary>
        /// Minion calibration event.
        /// </summary>
        public event EventHandler<MinionCalibrationUpdatedEventArgs> MinionCalibrationUpdated;

        /// <summary>
        /// Minion asset updated event.
        /// </summary>
        public event EventHandler<MinionAssetsUpdatedEventArgs> MinionAssetsUpdated;

        /// <summary>
        /// Minion metadata updated event.
        /// </summary>
        public event EventHandler<AssetMetadataUpdatedEventArgs> AssetMetadataUpdated;

        private AssetMonitoringManager(MessageService messageService)
        {
            Service = messageService;
            // Callbacks are registered during construction, before any caller can attach event
            // handlers. A broadcast that arrives in that gap reaches a handler with no subscribers
            // and is dropped by the null-conditional invoke.
            RegisterServiceCallbacks();
        }

        private void RegisterServiceCallbacks()
        {
            Service.Subscriber.RegisterCallback(typeof(AssetPerformanceManagementMinionCalibrationUpdatedBroadcast), HandleMinionCalibrationUpdatedBroadcast);
            Service.Subscriber.RegisterCallback(typeof(AssetPerformanceManagementMinionAssetsUpdatedBroadcast), HandleMinionAssetsUpdatedBroadcast);
            Service.Subscriber.RegisterCallback(typeof(SystemsManagementMetadataUpdatedBroadcast), HandleMetadataUpdatedBroadcast);
        }

        private void HandleMinionCalibrationUpdatedBroadcast(MessageBus.GenericMessage message)
        {
            var broadcastMessage = message.ToAssetPerformanceManagementMinionCalibrationUpdatedBroadcast();
            var eventArgs = new MinionCalibrationUpdatedEventArgs(broadcastMessage);

            // If no handler is attached, the broadcast is discarded rather than throwing.
            MinionCalibrationUpdated?.Invoke(this, eventArgs);
        }

        private void HandleMinionAssetsUpdatedBroadcast(MessageBus.GenericMessage message)
        {
            var broadcastMessage = message.ToAssetPerformanceManagementMinionAssetsUpdatedBroadcast();
            var eventArgs = new MinionAssetsUpdatedEventArgs(broadcastMessage);

            MinionAssetsUpdated?.Invoke(this, eventArgs);
        }

        private void HandleMetadataUpdatedBroadcast(MessageBus.GenericMessage message)
        {
            var broadcastMessage = message.ToSystemsManagementMetadataUpdatedBroadcast();
            var eventArgs = new AssetMetadataUpdatedEventArgs(broadcastMessage);

            AssetMetadataUpdated?.Invoke(this, eventArgs);
        }

        /// <summary>
        /// Dispose of resources.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Dispose of resources.
        /// </summary>
        /// <param name="disposing"></param>
        protected virtual void Dispose(bool disposing)
        {
            if (_disposed)
            {
                return;
            }

            // Callbacks are unregistered only when Dispose() is called. No finalizer is declared
            // here, so a call with false only marks the object disposed.
            if (disposing)
            {
                UnregisterServiceCallbacks();
            }

            _disposed = true;
        }

        private void UnregisterServiceCallbacks()
        {
            // UnregisterCallback takes only the message type, so these three types must match
            // those registered in RegisterServiceCallbacks. If one is missed, its callback stays
            // attached.
            Service.Subscriber.UnregisterCallback(typeof(AssetPerformanceManagementMinionCalibrationUpdatedBroadcast));
            Service.Subscriber.UnregisterCallback(typeof(AssetPerformanceManagementMinionAssetsUpdatedBroadcast));
            Service.Subscriber.UnregisterCallback(typeof(SystemsManagementMetadataUpdatedBroadcast));
        }
    }
}
