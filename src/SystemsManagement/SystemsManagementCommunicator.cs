/*
 * Keeps the data store in step with two event sources, the systems manager and the asset
 * monitoring manager. Each incoming event is logged on its own trace point and passed to an update
 * strategy that writes through the data store wrapper. Create builds the instance, whose
 * constructor makes trace points, builds strategies and subscribes handlers in that order, then
 * starts a background pass that runs the initialization strategy for each minion the systems
 * manager returns. A minion update goes to the one strategy out of seven whose SupportsUpdate
 * accepts it, while job, calibration, asset and metadata events each have one fixed strategy.
 * Dispose unsubscribes the handlers and disposes both managers.
 */
using NationalInstruments.Skyline.AssetPerformanceManagement.Core;
using NationalInstruments.Skyline.AssetPerformanceManagement.Repository;
using NationalInstruments.Skyline.MessageBus;
using NationalInstruments.Skyline.MessageBus.Interfaces;
using NationalInstruments.SystemsManagement;
using NationalInstruments.SystemsManagement.Sms;
using System;
using System.Linq;
using System.Threading.Tasks;
using NationalInstruments.Skyline.AssetPerformanceManagement.SystemsManagement.Monitoring;
using NationalInstruments.Skyline.AssetPerformanceManagement.SystemsManagement.Monitoring.Core;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.SystemsManagement
{
    /// <summary>
    /// Instances come only from Create, because the constructor is private, so every instance has
    /// its initialization pass started.
    /// </summary>
    internal class SystemsManagementCommunicator : ISystemsManagementCommunicator
    {
        private readonly IDataStoreWrapper _dataStoreWrapper;

        private readonly ISystemsManager _systemsManager;
        private readonly IAssetMonitoringManager _assetMonitoringManager;
        private readonly ITraceLogger _traceLogger;

        /// <summary>
        /// Created first in the constructor, before any handler is subscribed, so no handler can
        /// run while these are still unset.
        /// </summary>
        private TracePoint _minionUpdatedTracePoint;
        private TracePoint _beaconAssetCalibrationUpdateTracePoint;
        private TracePoint _beaconAssetPropertiesUpdateTracePoint;
        private TracePoint _selfCalibrateCompletedTracePoint;
        private TracePoint _assetMetadataUpdatedTracePoint;

        /// <summary>
        /// Holds the seven minion-update strategies. Lookup uses Single, so for every non-empty
        /// change set exactly one SupportsUpdate must return true; zero or several matches throw
        /// InvalidOperationException.
        /// </summary>
        private System.Collections.Generic.IEnumerable<BaseMinionUpdatedStrategy> _assetUpdateStrategiesList;
        private BaseUpdateStrategy _selfCalibrateJobCompleteUpdateStrategy;
        private BaseUpdateStrategy _initializationStrategy;

        private CalibrationDataUpdatedStrategy _calibrationDataUpdatedStrategy;
        private AssetUpdatePropertiesStrategy _assetPropertiesUpdatedStrategy;
        private AssetMetadataUpdatedStrategy _assetMetadataUpdatedStrategy;
        /// <summary>
        /// Set by Dispose(bool) so that a second Dispose call returns at once and does not
        /// unsubscribe or dispose the managers twice.
        /// </summary>
        private bool _disposed;

        /// <summary>
        /// Returns as soon as initialization has been started, so callers cannot wait for the data
        /// store to be filled. An instance is returned even when the constructor logged an error
        /// for a null manager.
        /// </summary>
        public static SystemsManagementCommunicator Create(IDataStoreWrapper dataStoreWrapper, ISystemsManager systemsManager,
            IAssetMonitoringManager assetMonitoringManager, ITraceLogger traceLogger)
        {
            var communicator = new SystemsManagementCommunicator(dataStoreWrapper, systemsManager, assetMonitoringManager, traceLogger);
            InitializeCommunicator(communicator);
            return communicator;
        }

        private static void InitializeCommunicator(SystemsManagementCommunicator communicator)
        {
            // A task built with its constructor does not run until Start is called. The lambda
            // itself is synchronous, so this task ends once InitializeAsync reaches its first
            // incomplete await. A parent task this one attaches to therefore waits only for that
            // first part, not for the whole per-minion loop.
            var initializeTask = new Task(() => { AsyncHelpers.IgnoreAwait(communicator.InitializeAsync()); }, TaskCreationOptions.AttachedToParent);
            initializeTask.Start();
        }

        private SystemsManagementCommunicator(IDataStoreWrapper dataStoreWrapper, ISystemsManager systemsManager, IAssetMonitoringManager assetMonitoringManager, ITraceLogger traceLogger)
        {
            _dataStoreWrapper = dataStoreWrapper;
            _assetMonitoringManager = assetMonitoringManager;
            _systemsManager = systemsManager;
            _traceLogger = traceLogger;
            CreateTracePoints();

            // If either manager is null, no strategies are created and no events are subscribed,
            // but the instance is still returned; Dispose then unsubscribes nothing.
            if (_systemsManager != null && _assetMonitoringManager != null)
            {
                // Strategies are built before events are subscribed, so a handler that fires at
                // once never sees a null strategy field.
                RegisterAssetUpdateStrategies();
                RegisterForEvents();
            }
            else
            {
                _traceLogger.Error("Unable to construct a valid SystemsManagementCommunicator instance.");
            }
        }

        private void CreateTracePoints()
        {
            _minionUpdatedTracePoint = _traceLogger.MakeTracePoint("ApmMinionUpdate");
            _beaconAssetCalibrationUpdateTracePoint = _traceLogger.MakeTracePoint("ApmBeaconAssetCalibrationUpdate");
            _beaconAssetPropertiesUpdateTracePoint = _traceLogger.MakeTracePoint("ApmAssetPropertiesUpdate");
            _selfCalibrateCompletedTracePoint = _traceLogger.MakeTracePoint("ApmSelfCalibrationJobComplete");
            _assetMetadataUpdatedTracePoint = _traceLogger.MakeTracePoint("AssetMetadataUpdated");
        }

        private void RegisterAssetUpdateStrategies()
        {
            // Array order does not affect the choice, because Single needs a unique match, not the
            // first one.
            _assetUpdateStrategiesList = new BaseMinionUpdatedStrategy[]
            {
                    new ConnectionInfoUpdatedStrategy(_dataStoreWrapper, _systemsManager, _traceLogger),
                    new PropertyBagUpdatedStrategy(_dataStoreWrapper, _systemsManager, _traceLogger),
                    new GrainsUpdatedStrategy(_dataStoreWrapper, _systemsManager, _traceLogger),
                    new ConnectionInfoAndPropertyBagUpdatedStrategy(_dataStoreWrapper, _systemsManager, _traceLogger),
                    new ConnectionInfoAndGrainsUpdatedStrategy(_dataStoreWrapper,_systemsManager, _traceLogger),
                    new PropertyBagAndGrainsUpdatedStrategy(_dataStoreWrapper,_systemsManager, _traceLogger),
                    new AllPropertiesUpdatedStrategy(_dataStoreWrapper, _systemsManager, _traceLogger)
            };

            _initializationStrategy = new InitializationStrategy(_dataStoreWrapper, _systemsManager, _traceLogger);
            _selfCalibrateJobCompleteUpdateStrategy = new SelfCalibrateJobCompleteUpdateStrategy(_dataStoreWrapper, _systemsManager, _traceLogger);

            _assetPropertiesUpdatedStrategy = new AssetUpdatePropertiesStrategy(_dataStoreWrapper, _systemsManager, _traceLogger);
            // Unlike the others, this strategy gets only the data store wrapper, and the metadata
            // strategy below gets no systems manager.
            _calibrationDataUpdatedStrategy = new CalibrationDataUpdatedStrategy(_dataStoreWrapper);
            _assetMetadataUpdatedStrategy = new AssetMetadataUpdatedStrategy(_dataStoreWrapper, _traceLogger);

        }

        private void RegisterForEvents()
        {
            // Every handler added here has a matching removal in UnregisterSystemsManagerEvents.
            // Both lists must change together, or a manager keeps a reference to this instance
            // after Dispose.
            _systemsManager.MinionUpdated += SystemsManager_MinionUpdated;
            _systemsManager.JobCompleted += SystemsManager_JobCompleted;
            _assetMonitoringManager.MinionCalibrationUpdated += CalibrationMonitoring_MinionCalibrationUpdated;
            _assetMonitoringManager.MinionAssetsUpdated += AssetMonitoring_MinionAssetsUpdated;
            _assetMonitoringManager.AssetMetadataUpdated += AssetMonitoring_MetadataUpdated;
        }

        private void SystemsManager_MinionUpdated(object sender, MinionUpdatedEventArgs e)
        {
            BaseMinionUpdatedStrategy updateStrategy = null;
            try
            {
                // An empty change set skips strategy lookup entirely, so no strategy is ever asked
                // about an event with nothing updated.
                if (e.PropertiesUpdated.Any())
                {
                    // Throws InvalidOperationException when zero or more than one strategy
                    // matches. That exception is caught below, logged and swallowed.
                    updateStrategy = GetUpdateStrategy(e);
                    _traceLogger.Log(_minionUpdatedTracePoint, $"MinionUpdated for minion ${e.MinionId} with update strategy {updateStrategy}");

                    // Dont await on async method here because SMS is a passive subscriber and cannot block on the handler
                    updateStrategy.UpdateAsync(e.MinionId);
                }
                else
                {
                    _traceLogger.Log(_minionUpdatedTracePoint, "No properties changed for minion " + e.MinionId + ".");
                }
            }
            catch (SystemsManagementException smsException)
            {
                // A code that has no name shows as its number.
                var smsErrorCode = smsException.ErrorCode.ToString();
                // updateStrategy is still null when the failure happened before a strategy was
                // chosen, so the strategy part of the message is then empty.
                LoggerHelper.LogExceptionWithMessage(_traceLogger, smsException, $"MinionUpdated failed for minion {e.MinionId} on strategy {updateStrategy?.GetType()} with SystemsManagement error {smsErrorCode} and message: { smsException.Message}.");
            }
            catch (NullReferenceException nullRefException)
            {
                LoggerHelper.LogExceptionWithMessage(_traceLogger, nullRefException, $"MinionUpdated failed for minion {e.MinionId} on strategy {updateStrategy?.GetType()}");
            }
            catch (InvalidOperationException invalidOperationException)
            {
                // Reached when the change set matches no strategy or several. The event is dropped
                // after logging.
                LoggerHelper.LogExceptionWithMessage(_traceLogger, invalidOperationException, $"MinionUpdated failed for minion {e.MinionId} on strategy {updateStrategy?.GetType()}. Could not find a valid update strategy.");
            }
            catch (Exception exception)
            {
                // Only exception types not caught above are passed on to the code that raised the
                // event.
                LoggerHelper.LogExceptionWithMessage(_traceLogger, exception, $"MinionUpdated failed for minion {e.MinionId} on strategy {updateStrategy?.GetType()}.");
                throw;
            }
        }

        private BaseMinionUpdatedStrategy GetUpdateStrategy(MinionUpdatedEventArgs e)
        {
            // Single enumerates all seven strategies and calls SupportsUpdate on each, even after
            // a match, to make sure the match is unique.
            return _assetUpdateStrategiesList.Single(a => a.SupportsUpdate(e));
        }

        /// <summary>
        /// Reads the minion &amp; calibration resource information for every minion and sets the pertinent fields in the data store.
        /// </summary>
        private async Task InitializeAsync()
        {
            try
            {
                // If fetching the minion list fails, the outer catch logs and rethrows, and no
                // minion is initialized.
                var minions = await _systemsManager.GetMinionsAsync();
                // Systems are initialized one after another. A system that fails is logged and the
                // loop goes on with the next one.
                foreach (var minion in minions)
                {
                    try
                    {
                        // Each minion is awaited before the next starts, so minions are never
                        // initialized in parallel.
                        await _initializationStrategy.UpdateAsync(minion.Id);
                    }
                    catch (Exception exception)
                    {
                        LoggerHelper.LogExceptionWithMessage(_traceLogger, exception, $"Systems Management Communicator failed to initialize {minion.Id}.");
                    }
                }
            }
            catch (Exception exception)
            {
                LoggerHelper.LogExceptionWithMessage(_traceLogger, exception, "Systems Management Communicator failed to initialize.");
                throw;
            }
        }

        /// <summary>
        /// async void: once the first await yields, the handler has already returned to the raiser,
        /// so the rethrow below does not reach the caller's frame.
        /// </summary>
        private async void SystemsManager_JobCompleted(object sender, JobCompletedEventArgs e)
        {
            try
            {
                var job = await GetSelfCalibrationJobAsync(e);
                // A null job means either the job has a different resource function or the lookup
                // failed and was logged. In both cases the event is dropped without a further log
                // entry.
                if (job == null)
                {
                    return;
                }

                _traceLogger.Log(_selfCalibrateCompletedTracePoint, "SelfCalibrationJob with id " + e.JobId + " Completed on minion $" + e.MinionId + ".");
                await HandleCompletedSelfCalibrationJobAsync(job);
            }
            catch (Exception exception)
            {
                LoggerHelper.LogExceptionWithMessage(_traceLogger, exception, "JobCompleted failed for minion " + e.MinionId + " for job with id: " + e.JobId);
                throw;
            }
        }

        private async Task<Job> GetSelfCalibrationJobAsync(JobCompletedEventArgs e)
        {
            try
            {
                // Filtering on both job id and the self-calibrate function name means completed
                // jobs of other kinds come back as an empty list, and FirstOrDefault turns that
                // into null.
                return (await _systemsManager.GetJobsAsync(jobId: e.JobId,
                    resourceFunction: SelfCalibrateResourceFunctionRequest.FunctionName)).FirstOrDefault();
            }
            catch (SystemsManagementException smsException)
            {
                var smsErrorCode = smsException.ErrorCode.ToString();
                _traceLogger.Error("GetSelfCalibrationJob failed for job " + e.JobId + " with SystemsManagement error " + smsErrorCode + " and message: " + smsException.Message + ".");
            }
            catch (ObjectDisposedException disposedException)
            {
                _traceLogger.Error("GetSelfCalibrationJob failed for job " + e.JobId + " with the following message: " + disposedException.Message + ".");
            }

            // Only SystemsManagementException and ObjectDisposedException are turned into null
            // here. Any other exception propagates to SystemsManager_JobCompleted, which logs and
            // rethrows it.
            return null;
        }

        private async Task HandleCompletedSelfCalibrationJobAsync(Job selfCalibrationJob)
        {
            // Jobs in any other state are ignored. The minion id is taken from the fetched job,
            // not from the event arguments.
            if (selfCalibrationJob.State == JobState.Completed)
            {
                await _selfCalibrateJobCompleteUpdateStrategy.UpdateAsync(selfCalibrationJob.MinionId);
            }
        }

        private void CalibrationMonitoring_MinionCalibrationUpdated(object sender, MinionCalibrationUpdatedEventArgs e)
        {
            try
            {
                _traceLogger.Log(_beaconAssetCalibrationUpdateTracePoint, "Beacon Update received on minion $" + e.MinionId + ".");
                // Update is called synchronously, so its exceptions are caught here, logged and
                // rethrown to the monitoring manager.
                _calibrationDataUpdatedStrategy.Update(e);
            }
            catch (Exception exception)
            {
                LoggerHelper.LogExceptionWithMessage(_traceLogger, exception, "MinionCalibrationUpdated failed for minion " + e.MinionId);
                throw;
            }
        }

        private void AssetMonitoring_MinionAssetsUpdated(object sender, MinionAssetsUpdatedEventArgs broadcast)
        {
            try
            {
                _traceLogger.Log(_beaconAssetPropertiesUpdateTracePoint, "Beacon AssetPropertiesUpdate received from minion $" + broadcast.MinionId + ".");
                // The returned task is not awaited, so the catch below sees only what the call
                // throws before it returns.
                _assetPropertiesUpdatedStrategy.UpdateAsync(broadcast);
            }
            catch (Exception exception)
            {
                LoggerHelper.LogExceptionWithMessage(_traceLogger, exception, "MinionAssetUpdated failed for minion " + broadcast.MinionId);
                throw;
            }
        }

        private void AssetMonitoring_MetadataUpdated(object sender, AssetMetadataUpdatedEventArgs broadcast)
        {
            try
            {
                _traceLogger.Log(_assetMetadataUpdatedTracePoint, "Asset metadata update broadcast received for " +
                    broadcast.MinionId + "-" + broadcast.ResourceUri);

                // Synchronous call, so any failure is logged with the minion id and resource URI
                // and then rethrown.
                _assetMetadataUpdatedStrategy.Update(broadcast);
            }
            catch (Exception exception)
            {
                LoggerHelper.LogExceptionWithMessage(_traceLogger, exception, "Asset Metadata Update failed for " +
                    broadcast.MinionId + "-" + broadcast.ResourceUri);
                throw;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            // Finalization is suppressed because the managed cleanup has just been done.
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (_disposed)
                return;

            // With disposing false, nothing is released and only the flag below is set.
            if (disposing)
            {
                // Mirrors the constructor: events were subscribed only when both managers were
                // non-null, so they are removed only in that case.
                if (_systemsManager != null && _assetMonitoringManager != null)
                {
                    UnregisterSystemsManagerEvents();
                }
                (_systemsManager as IDisposable)?.Dispose();
                _assetMonitoringManager?.Dispose();
            }

            _disposed = true;
        }

        /// <summary>
        /// Each removal matches a subscription in RegisterForEvents, so after this neither manager
        /// holds a reference to this instance.
        /// </summary>
        private void UnregisterSystemsManagerEvents()
        {
            _systemsManager.MinionUpdated -= SystemsManager_MinionUpdated;
            _systemsManager.JobCompleted -= SystemsManager_JobCompleted;
            _assetMonitoringManager.MinionCalibrationUpdated -= CalibrationMonitoring_MinionCalibrationUpdated;
            _assetMonitoringManager.MinionAssetsUpdated -= AssetMonitoring_MinionAssetsUpdated;
            _assetMonitoringManager.AssetMetadataUpdated -= AssetMonitoring_MetadataUpdated;
        }
    }
}
