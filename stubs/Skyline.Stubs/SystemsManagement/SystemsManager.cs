// Stand-in for the systems management client (NationalInstruments.SystemsManagement).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using NationalInstruments.Skyline.MessageBus;
using NationalInstruments.SystemsManagement.Sms;
using NationalInstruments.SystemsManagement.SystemsManagementMessages;

namespace NationalInstruments.SystemsManagement
{
    /// <summary>
    /// Talks to the systems management service over the message bus: each call sends a request
    /// and waits on a worker thread for the answer, and the service's
    /// <see cref="SystemsManagementMinionUpdatedBroadcast"/> and
    /// <see cref="SystemsManagementJobCompletedBroadcast"/> raise <see cref="MinionUpdated"/> and
    /// <see cref="JobCompleted"/>. Dispose stops the events.
    /// </summary>
    public sealed class SystemsManager : ISystemsManager, IDisposable
    {
        /// <summary>
        /// How long, in milliseconds, a query waits for its answer.
        /// </summary>
        private const int QueryTimeoutMilliseconds = 30000;

        private readonly MessageService _messageService;
        private readonly object _disposeLock = new object();
        private bool _disposed;

        private SystemsManager(MessageService messageService)
        {
            _messageService = messageService;
            _messageService.Subscriber.RegisterCallback(typeof(SystemsManagementMinionUpdatedBroadcast), HandleMinionUpdatedBroadcast);
            _messageService.Subscriber.RegisterCallback(typeof(SystemsManagementJobCompletedBroadcast), HandleJobCompletedBroadcast);
        }

        /// <inheritdoc />
        public event EventHandler<MinionUpdatedEventArgs> MinionUpdated;

        /// <inheritdoc />
        public event EventHandler<JobCompletedEventArgs> JobCompleted;

        /// <summary>
        /// Creates a systems manager that talks through the given message service and listens to
        /// its subscriber for the service's broadcasts.
        /// </summary>
        /// <param name="messageService">The message service to send and receive on.</param>
        /// <returns>The systems manager.</returns>
        public static SystemsManager Create(MessageService messageService)
        {
            if (messageService == null)
            {
                throw new ArgumentNullException(nameof(messageService));
            }

            return new SystemsManager(messageService);
        }

        /// <inheritdoc />
        public Task<IEnumerable<Minion>> GetMinionsAsync()
        {
            return Task.Run(() =>
            {
                var response = Send(new SystemsManagementGetMinionsRequest(), QueryTimeoutMilliseconds,
                    message => message.ToSystemsManagementGetMinionsResponse());
                return (IEnumerable<Minion>)(response.Minions ?? new List<Minion>());
            });
        }

        /// <inheritdoc />
        public Task<Minion> GetMinionAsync(string minionId)
        {
            if (string.IsNullOrEmpty(minionId))
            {
                throw new ArgumentException("A minion identifier is needed.", nameof(minionId));
            }

            return Task.Run(() =>
            {
                var response = Send(new SystemsManagementGetMinionsRequest(minionId), QueryTimeoutMilliseconds,
                    message => message.ToSystemsManagementGetMinionsResponse());
                return response.Minions?.FirstOrDefault(minion => minion.Id == minionId);
            });
        }

        /// <inheritdoc />
        public Task<IEnumerable<Job>> GetJobsAsync(string jobId = null, string resourceFunction = null)
        {
            return Task.Run(() =>
            {
                var response = Send(new SystemsManagementGetJobsRequest(jobId, resourceFunction), QueryTimeoutMilliseconds,
                    message => message.ToSystemsManagementGetJobsResponse());
                return (IEnumerable<Job>)(response.Jobs ?? new List<Job>());
            });
        }

        /// <inheritdoc />
        public Task<PopulateOrRefreshFunctionResult> RunPopulateOrRefreshJobAsync(string minionId, IEnumerable<ResourceTags> resources,
            JobOptions options)
        {
            if (string.IsNullOrEmpty(minionId))
            {
                throw new ArgumentException("A minion identifier is needed.", nameof(minionId));
            }

            var timeoutSeconds = options?.Timeout ?? new JobOptions().Timeout;
            if (timeoutSeconds <= 0)
            {
                throw new ArgumentOutOfRangeException(nameof(options), "A job's timeout must be positive.");
            }

            var request = new SystemsManagementPopulateOrRefreshRequest(minionId, resources, timeoutSeconds);
            return Task.Run(() =>
            {
                var response = Send(request, checked(timeoutSeconds * 1000),
                    message => message.ToSystemsManagementPopulateOrRefreshResponse());
                return new PopulateOrRefreshFunctionResult(response.Success, response.ReturnCode, response.Resources);
            });
        }

        /// <summary>
        /// Stops raising events and stops listening for the service's broadcasts.
        /// </summary>
        public void Dispose()
        {
            lock (_disposeLock)
            {
                if (_disposed)
                {
                    return;
                }

                _disposed = true;
            }

            _messageService.Subscriber.UnregisterCallback(typeof(SystemsManagementMinionUpdatedBroadcast));
            _messageService.Subscriber.UnregisterCallback(typeof(SystemsManagementJobCompletedBroadcast));
        }

        private TResponse Send<TResponse>(RequestMessage request, int timeoutMilliseconds, Func<GenericMessage, TResponse> read)
            where TResponse : ResponseMessage
        {
            if (_disposed)
            {
                throw new ObjectDisposedException(nameof(SystemsManager));
            }

            var messageType = request.Header.MessageType;
            var answer = _messageService.PublishSynchronousMessage(request, timeoutMilliseconds);
            if (answer == null)
            {
                throw new SystemsManagementException(SystemsManagementErrorCode.Timeout,
                    $"The systems management service did not answer {messageType} within {timeoutMilliseconds} ms.");
            }

            if (answer.HasError)
            {
                throw new SystemsManagementException(SystemsManagementErrorCode.ServiceError,
                    $"The systems management service answered {messageType} with an error: {answer.Error}.");
            }

            return read(answer);
        }

        private void HandleMinionUpdatedBroadcast(GenericMessage message)
        {
            if (_disposed)
            {
                return;
            }

            var broadcast = message.ToSystemsManagementMinionUpdatedBroadcast();
            MinionUpdated?.Invoke(this, new MinionUpdatedEventArgs(broadcast.MinionId, broadcast.PropertiesUpdated));
        }

        private void HandleJobCompletedBroadcast(GenericMessage message)
        {
            if (_disposed)
            {
                return;
            }

            var broadcast = message.ToSystemsManagementJobCompletedBroadcast();
            JobCompleted?.Invoke(this, new JobCompletedEventArgs(broadcast.JobId, broadcast.MinionId));
        }
    }
}
