// Stand-in for the systems management service: answers its clients over the message bus from a JSON data file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NationalInstruments.Skyline.MessageBus;
using NationalInstruments.Skyline.MessageBus.Interfaces;
using NationalInstruments.Skyline.SkylineUtilities.SystemsManagement;
using NationalInstruments.SystemApi;
using NationalInstruments.SystemsManagement.Core;
using NationalInstruments.SystemsManagement.Sms;
using NationalInstruments.SystemsManagement.SystemsManagementMessages;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace NationalInstruments.SystemsManagement.StandIn
{
    /// <summary>
    /// The systems management service as <see cref="SystemsManager"/>, <see cref="SmsModule"/>
    /// and <see cref="SaltRunner"/> see it, on the message bus as service <see cref="ServiceName"/>.
    /// Its systems, their grains, connection states and resource property bags, their jobs and the
    /// keywords and properties of their resources come from a JSON data file in the form of
    /// <see cref="SystemsManagementData"/>. On its work queue it answers:
    /// <list type="bullet">
    /// <item><see cref="SystemsManagementGetMinionsRequest"/>: every minion, or the one asked for;</item>
    /// <item><see cref="SystemsManagementGetJobsRequest"/>: the jobs that match the filter;</item>
    /// <item><see cref="SystemsManagementPopulateOrRefreshRequest"/>: a refresh job, which reads
    /// the tags asked for from the resources asked for; it fails on a minion that is not
    /// connected;</item>
    /// <item><see cref="SystemsManagementSaltRunnerRequest"/>: the runner function
    /// <see cref="SetKeywordsAndPropertiesFunction"/>, which replaces a resource's keywords and
    /// properties and then publishes a <see cref="SystemsManagementMetadataUpdatedBroadcast"/>;
    /// any other function gets <see cref="UnknownFunctionStatusCode"/>.</item>
    /// </list>
    /// Changes live in memory; the data file is never written. When the file changes it is read
    /// again at the next request, which drops the changes made in memory. The Set and Publish
    /// methods let a program change the data and announce it as the service would.
    /// </summary>
    public sealed class SystemsManagementStandIn : IDisposable
    {
        /// <summary>
        /// The service name on the bus; it names the work queue that gets the requests.
        /// </summary>
        public const string ServiceName = "SystemsManagement";

        /// <summary>
        /// The salt runner function that sets a resource's keywords and properties; its arguments
        /// are the minion id, the resource URI, the keywords (an array of strings, or null to keep
        /// them) and the properties (an object of strings, or null to keep them).
        /// </summary>
        public const string SetKeywordsAndPropertiesFunction = "nisysmgmt.set_system_keywords_and_properties";

        /// <summary>
        /// The resource function of the refresh jobs the stand-in runs and records.
        /// </summary>
        public const string RefreshResourceFunction = "PopulateOrRefresh";

        /// <summary>
        /// The salt runner status code of a function the stand-in does not know.
        /// </summary>
        public const int UnknownFunctionStatusCode = 1;

        /// <summary>
        /// The salt runner status code of a function called with arguments it cannot take.
        /// </summary>
        public const int InvalidArgumentsStatusCode = 2;

        /// <summary>
        /// The return code of a refresh job on a minion the stand-in does not know.
        /// </summary>
        public const int UnknownMinionReturnCode = -1;

        /// <summary>
        /// The return code of a refresh job on a minion that is not connected.
        /// </summary>
        public const int MinionNotConnectedReturnCode = -2;

        /// <summary>
        /// The resource URI of the system itself; it can hold keywords and properties even without
        /// a property bag.
        /// </summary>
        private const string SystemResourceUri = "system";

        private const int MetadataSetStatus = 0;
        private const int InvalidMetadataStatus = 2;
        private const int UnexpectedErrorStatus = 3;

        /// <summary>
        /// A request could not be answered. Arguments: the request type, the reason.
        /// </summary>
        private static readonly ErrorCode RequestFailed = ErrorCode.Register(
            ServiceName, nameof(RequestFailed), "The systems management stand-in could not answer {0}: {1}");

        private static readonly JsonSerializerSettings DataFileSettings = new JsonSerializerSettings
        {
            DateParseHandling = DateParseHandling.None,
            NullValueHandling = NullValueHandling.Ignore
        };

        private static readonly ConnectionState[] ConnectedStates =
        {
            ConnectionState.Connected, ConnectionState.RefreshJobRunning, ConnectionState.LimitedConnection,
            ConnectionState.SecondaryConnection
        };

        private readonly object _dataLock = new object();
        private readonly MessageService _messageService;
        private readonly ITraceLogger _traceLogger;
        private readonly TracePoint _tracePoint;
        private SystemsManagementData _data;
        private DateTime _dataFileWriteTime;
        private bool _disposed;

        /// <summary>
        /// Reads the data file, connects to the bus and starts answering.
        /// </summary>
        /// <param name="dataFilePath">The JSON data file with the systems.</param>
        /// <exception cref="ArgumentException">No path is given.</exception>
        /// <exception cref="IOException">The file cannot be read.</exception>
        /// <exception cref="InvalidDataException">The file is not valid systems data.</exception>
        /// <exception cref="SkylineException">The bus cannot be reached.</exception>
        public SystemsManagementStandIn(string dataFilePath)
        {
            if (string.IsNullOrWhiteSpace(dataFilePath))
            {
                throw new ArgumentException("A data file with the systems is needed.", nameof(dataFilePath));
            }

            DataFilePath = Path.GetFullPath(dataFilePath);
            _dataFileWriteTime = File.GetLastWriteTimeUtc(DataFilePath);
            _data = ReadDataFile(DataFilePath);
            _messageService = new MessageService(ServiceName);
            try
            {
                _traceLogger = _messageService.TraceLogger;
                _tracePoint = _traceLogger.MakeTracePoint("SystemsManagementStandIn");
                var workSubscriber = _messageService.CreateWorkSubscriber();
                workSubscriber.RegisterCallback(typeof(SystemsManagementGetMinionsRequest), OnGetMinions);
                workSubscriber.RegisterCallback(typeof(SystemsManagementGetJobsRequest), OnGetJobs);
                workSubscriber.RegisterCallback(typeof(SystemsManagementPopulateOrRefreshRequest), OnPopulateOrRefresh);
                workSubscriber.RegisterCallback(typeof(SystemsManagementSaltRunnerRequest), OnSaltRunner);
            }
            catch
            {
                _messageService.Dispose();
                throw;
            }

            _traceLogger.Log(_tracePoint, $"Serving {_data.Minions.Count} systems and {_data.Jobs.Count} jobs from {DataFilePath}.");
        }

        /// <summary>
        /// The full path of the data file.
        /// </summary>
        public string DataFilePath { get; }

        /// <summary>
        /// Gets a copy of the keywords and properties of a resource.
        /// </summary>
        /// <param name="minionId">The minion the resource is on.</param>
        /// <param name="resourceUri">The resource's URI.</param>
        /// <returns>The copy; null when none are set for the resource.</returns>
        public ResourceMetadata GetResourceMetadata(string minionId, string resourceUri)
        {
            lock (_dataLock)
            {
                RefreshDataIfFileChanged();
                var metadata = FindMetadata(minionId, resourceUri);
                return metadata == null ? null : CopyMetadata(metadata);
            }
        }

        /// <summary>
        /// Changes a minion's connection state; <see cref="PublishMinionUpdated"/> announces it.
        /// </summary>
        /// <param name="minionId">The minion.</param>
        /// <param name="state">Its new state.</param>
        /// <exception cref="KeyNotFoundException">The minion is unknown.</exception>
        public void SetConnectionState(string minionId, ConnectionState state)
        {
            lock (_dataLock)
            {
                RefreshDataIfFileChanged();
                GetMinion(minionId).ConnectionInformation.State = state;
            }
        }

        /// <summary>
        /// Sets a property in a resource's bag, as a job on the system (e.g. a self-calibration)
        /// would; <see cref="PublishMinionUpdated"/> or <see cref="PublishJobCompleted"/> announces it.
        /// </summary>
        /// <param name="minionId">The minion.</param>
        /// <param name="resourceUri">The resource's URI.</param>
        /// <param name="tag">The property's tag.</param>
        /// <param name="value">The value, converted to the tag's type.</param>
        /// <exception cref="KeyNotFoundException">The minion or the resource is unknown.</exception>
        public void SetResourceProperty(string minionId, string resourceUri, AttributeTag tag, object value)
        {
            lock (_dataLock)
            {
                RefreshDataIfFileChanged();
                var resource = GetMinion(minionId).BagsWithResourceUris.FirstOrDefault(r => r.ResourceUri == resourceUri)
                    ?? throw new KeyNotFoundException($"Minion {minionId} has no resource {resourceUri}.");
                resource.Bag.SetProperty(tag, value, true);
            }
        }

        /// <summary>
        /// Publishes a <see cref="SystemsManagementMinionUpdatedBroadcast"/>.
        /// </summary>
        /// <param name="minionId">The minion that changed.</param>
        /// <param name="propertiesUpdated">The parts of it that changed.</param>
        public void PublishMinionUpdated(string minionId, params UpdatableMinionProperty[] propertiesUpdated)
        {
            _messageService.PublishBroadcast(new SystemsManagementMinionUpdatedBroadcast(minionId, propertiesUpdated));
            _traceLogger.Log(_tracePoint, $"Minion {minionId} updated: {string.Join(", ", propertiesUpdated)}.");
        }

        /// <summary>
        /// Publishes a <see cref="SystemsManagementJobCompletedBroadcast"/> for a job of the data.
        /// </summary>
        /// <param name="jobId">The job.</param>
        /// <exception cref="KeyNotFoundException">The job is unknown.</exception>
        public void PublishJobCompleted(string jobId)
        {
            string minionId;
            lock (_dataLock)
            {
                RefreshDataIfFileChanged();
                minionId = _data.Jobs.FirstOrDefault(j => j.Id == jobId)?.MinionId
                    ?? throw new KeyNotFoundException($"There is no job {jobId}.");
            }

            _messageService.PublishBroadcast(new SystemsManagementJobCompletedBroadcast(jobId, minionId));
            _traceLogger.Log(_tracePoint, $"Job {jobId} on minion {minionId} completed.");
        }

        /// <summary>
        /// Disconnects from the bus.
        /// </summary>
        public void Dispose()
        {
            if (_disposed)
            {
                return;
            }

            _disposed = true;
            _messageService.Dispose();
        }

        private static SystemsManagementData ReadDataFile(string path)
        {
            SystemsManagementData data;
            try
            {
                data = JsonConvert.DeserializeObject<SystemsManagementData>(File.ReadAllText(path), DataFileSettings);
            }
            catch (JsonException e)
            {
                throw new InvalidDataException($"The systems data file {path} cannot be read: {e.Message}", e);
            }

            if (data == null)
            {
                throw new InvalidDataException($"The systems data file {path} is empty.");
            }

            data.Minions = data.Minions ?? new List<Minion>();
            data.Jobs = data.Jobs ?? new List<Job>();
            data.Metadata = data.Metadata ?? new List<ResourceMetadata>();
            var badMinion = data.Minions.GroupBy(m => m?.Id).FirstOrDefault(g => string.IsNullOrEmpty(g.Key) || g.Count() > 1);
            if (badMinion != null)
            {
                throw new InvalidDataException($"The systems data file {path} has a minion without an id or twice: '{badMinion.Key}'.");
            }

            foreach (var minion in data.Minions)
            {
                minion.ConnectionInformation = minion.ConnectionInformation ?? new ConnectionInformation();
                minion.BagsWithResourceUris = (minion.BagsWithResourceUris ?? Enumerable.Empty<PropertyBagWithResourceUri>()).ToList();
            }

            return data;
        }

        /// <summary>
        /// Reads the data file again when it changed since it was read; a file that cannot be
        /// read is logged, the data kept, and the file tried again at the next call. Call under
        /// the data lock.
        /// </summary>
        private void RefreshDataIfFileChanged()
        {
            var writeTime = File.GetLastWriteTimeUtc(DataFilePath);
            if (writeTime == _dataFileWriteTime)
            {
                return;
            }

            try
            {
                _data = ReadDataFile(DataFilePath);
                _dataFileWriteTime = writeTime;
                _traceLogger.Log(_tracePoint, $"Read {DataFilePath} again: {_data.Minions.Count} systems, {_data.Jobs.Count} jobs.");
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                _traceLogger.Error($"The changed systems data file is not used: {e.Message}");
            }
        }

        private void OnGetMinions(GenericMessage message)
        {
            var request = message.ToSystemsManagementGetMinionsRequest();
            Respond(request,
                () => new SystemsManagementGetMinionsResponse(request,
                    _data.Minions.Where(m => string.IsNullOrEmpty(request.MinionId) || m.Id == request.MinionId)),
                error => new SystemsManagementGetMinionsResponse(request, null) { Error = error });
        }

        private void OnGetJobs(GenericMessage message)
        {
            var request = message.ToSystemsManagementGetJobsRequest();
            Respond(request,
                () => new SystemsManagementGetJobsResponse(request, _data.Jobs.Where(j =>
                    (request.JobId == null || j.Id == request.JobId) &&
                    (request.ResourceFunction == null || j.ResourceFunction == request.ResourceFunction))),
                error => new SystemsManagementGetJobsResponse(request, null) { Error = error });
        }

        private void OnPopulateOrRefresh(GenericMessage message)
        {
            var request = message.ToSystemsManagementPopulateOrRefreshRequest();
            Respond(request, () => RunRefreshJob(request),
                error => new SystemsManagementPopulateOrRefreshResponse(request, null, false, UnknownMinionReturnCode, null)
                {
                    Error = error
                });
        }

        /// <summary>
        /// Runs a refresh job: one bag per resource asked for that the minion has, holding the
        /// tags asked for that the resource has. The job is recorded with its outcome.
        /// </summary>
        private SystemsManagementPopulateOrRefreshResponse RunRefreshJob(SystemsManagementPopulateOrRefreshRequest request)
        {
            var minion = _data.Minions.FirstOrDefault(m => m.Id == request.MinionId);
            if (minion == null)
            {
                _traceLogger.Log(_tracePoint, $"Refresh job on unknown minion {request.MinionId} refused.");
                return new SystemsManagementPopulateOrRefreshResponse(request, null, false, UnknownMinionReturnCode, null);
            }

            var job = new Job { Id = Guid.NewGuid().ToString(), MinionId = minion.Id, ResourceFunction = RefreshResourceFunction };
            _data.Jobs.Add(job);
            if (!ConnectedStates.Contains(minion.ConnectionInformation.State))
            {
                job.State = JobState.Failed;
                _traceLogger.Log(_tracePoint, $"Refresh job {job.Id} failed: minion {minion.Id} is {minion.ConnectionInformation.State}.");
                return new SystemsManagementPopulateOrRefreshResponse(request, job.Id, false, MinionNotConnectedReturnCode, null);
            }

            var results = new List<PropertyBagWithResourceUri>();
            foreach (var asked in request.Resources ?? new List<ResourceTags>())
            {
                var resource = minion.BagsWithResourceUris.FirstOrDefault(r => r.ResourceUri == asked.ResourceUri);
                if (resource == null)
                {
                    continue;
                }

                var bag = new PropertyBag();
                foreach (var tag in (asked.Tags ?? new List<AttributeTag>()).Where(resource.Bag.ContainsProperty))
                {
                    bag.SetProperty(tag, resource.Bag.GetProperty(tag), true);
                }

                results.Add(new PropertyBagWithResourceUri(resource.ResourceUri, bag));
            }

            job.State = JobState.Completed;
            _traceLogger.Log(_tracePoint, $"Refresh job {job.Id} on minion {minion.Id} read {results.Count} resources.");
            return new SystemsManagementPopulateOrRefreshResponse(request, job.Id, true, 0, results);
        }

        private void OnSaltRunner(GenericMessage message)
        {
            var request = message.ToSystemsManagementSaltRunnerRequest();
            MetadataUpdate update = null;
            Respond(request, () =>
            {
                if (request.Function != SetKeywordsAndPropertiesFunction)
                {
                    _traceLogger.Log(_tracePoint, $"Unknown salt runner function {request.Function}.");
                    return new SystemsManagementSaltRunnerResponse(request, UnknownFunctionStatusCode, null);
                }

                if (!TryReadMetadataArguments(request.Arguments, out var minionId, out var resourceUri, out var keywords,
                    out var properties))
                {
                    _traceLogger.Log(_tracePoint, $"Salt runner function {request.Function} got arguments it cannot take.");
                    return new SystemsManagementSaltRunnerResponse(request, InvalidArgumentsStatusCode, null);
                }

                var output = SetKeywordsAndProperties(minionId, resourceUri, keywords, properties, out update);
                return new SystemsManagementSaltRunnerResponse(request, 0,
                    new SaltRunnerResult { SerializedOutputData = output.ToString(Formatting.None) });
            }, error => new SystemsManagementSaltRunnerResponse(request, UnexpectedErrorStatus, null) { Error = error });

            if (update != null)
            {
                _messageService.PublishBroadcast(new SystemsManagementMetadataUpdatedBroadcast(update));
            }
        }

        /// <summary>
        /// Reads the four arguments of <see cref="SetKeywordsAndPropertiesFunction"/>: two
        /// non-empty strings, an array of strings or null, an object of strings (or nulls) or null.
        /// </summary>
        private static bool TryReadMetadataArguments(IList<object> arguments, out string minionId, out string resourceUri,
            out List<string> keywords, out Dictionary<string, string> properties)
        {
            minionId = arguments?.Count == 4 ? arguments[0] as string : null;
            resourceUri = arguments?.Count == 4 ? arguments[1] as string : null;
            keywords = null;
            properties = null;
            if (string.IsNullOrEmpty(minionId) || string.IsNullOrEmpty(resourceUri))
            {
                return false;
            }

            if (arguments[2] is JArray keywordArray)
            {
                if (keywordArray.Any(k => k.Type != JTokenType.String))
                {
                    return false;
                }

                keywords = keywordArray.Select(k => (string)k).ToList();
            }
            else if (arguments[2] != null)
            {
                return false;
            }

            if (arguments[3] is JObject propertyObject)
            {
                if (propertyObject.Properties().Any(p => p.Value.Type != JTokenType.String && p.Value.Type != JTokenType.Null))
                {
                    return false;
                }

                properties = propertyObject.Properties().ToDictionary(p => p.Name, p => (string)p.Value);
            }
            else if (arguments[3] != null)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Replaces the keywords and properties given (null ones are kept) when the resource is
        /// known and all of them are valid (keywords and property names not blank, property values
        /// not null). Gives the function's output, {"status", "invalidKeywords",
        /// "invalidProperties"}, and the update to broadcast when something was set.
        /// </summary>
        private JObject SetKeywordsAndProperties(string minionId, string resourceUri, List<string> keywords,
            Dictionary<string, string> properties, out MetadataUpdate update)
        {
            update = null;
            var invalidKeywords = (keywords ?? new List<string>()).Where(string.IsNullOrWhiteSpace).ToList();
            var invalidProperties = (properties ?? new Dictionary<string, string>())
                .Where(p => string.IsNullOrWhiteSpace(p.Key) || p.Value == null)
                .ToDictionary(p => p.Key, p => p.Value == null ? "A property needs a value." : "A property needs a name.");
            var minion = _data.Minions.FirstOrDefault(m => m.Id == minionId);
            int status;
            if (minion == null || (resourceUri != SystemResourceUri && minion.BagsWithResourceUris.All(r => r.ResourceUri != resourceUri)))
            {
                status = UnexpectedErrorStatus;
                _traceLogger.Log(_tracePoint, $"No resource {resourceUri} on minion {minionId} to set keywords and properties of.");
            }
            else if (invalidKeywords.Any() || invalidProperties.Any())
            {
                status = InvalidMetadataStatus;
                _traceLogger.Log(_tracePoint, $"Invalid keywords or properties for {resourceUri} on minion {minionId}; nothing set.");
            }
            else
            {
                status = MetadataSetStatus;
                var metadata = FindMetadata(minionId, resourceUri);
                if (metadata == null)
                {
                    metadata = new ResourceMetadata { MinionId = minionId, ResourceUri = resourceUri };
                    _data.Metadata.Add(metadata);
                }

                metadata.Keywords = keywords ?? metadata.Keywords;
                metadata.Properties = properties ?? metadata.Properties;
                var copy = CopyMetadata(metadata);
                update = new MetadataUpdate
                {
                    ResourceIdentification = new ResourceIdentification { MinionId = minionId, ResourceUri = resourceUri },
                    Metadata = new Metadata { Keywords = copy.Keywords, Properties = copy.Properties }
                };
                _traceLogger.Log(_tracePoint,
                    $"Set {metadata.Keywords.Count} keywords and {metadata.Properties.Count} properties of {resourceUri} on minion {minionId}.");
            }

            return new JObject
            {
                ["status"] = status,
                ["invalidKeywords"] = new JArray(invalidKeywords),
                ["invalidProperties"] = JObject.FromObject(invalidProperties)
            };
        }

        /// <summary>
        /// Answers a request under the data lock, from data read again if the file changed; a
        /// failure is answered with an error.
        /// </summary>
        private void Respond(RequestMessage request, Func<ResponseMessage> answer, Func<Error, ResponseMessage> fail)
        {
            lock (_dataLock)
            {
                ResponseMessage response;
                try
                {
                    RefreshDataIfFileChanged();
                    response = answer();
                }
                catch (Exception e)
                {
                    _traceLogger.Error($"{request.Header.MessageType} failed: {e}");
                    response = fail(new Error(RequestFailed, request.Header.MessageType, e.Message));
                }

                _messageService.PublishResponse(response);
            }
        }

        private Minion GetMinion(string minionId)
        {
            return _data.Minions.FirstOrDefault(m => m.Id == minionId) ?? throw new KeyNotFoundException($"There is no minion {minionId}.");
        }

        private ResourceMetadata FindMetadata(string minionId, string resourceUri)
        {
            return _data.Metadata.FirstOrDefault(m => m.MinionId == minionId && m.ResourceUri == resourceUri);
        }

        private static ResourceMetadata CopyMetadata(ResourceMetadata metadata)
        {
            return new ResourceMetadata
            {
                MinionId = metadata.MinionId,
                ResourceUri = metadata.ResourceUri,
                Keywords = new List<string>(metadata.Keywords ?? new List<string>()),
                Properties = new Dictionary<string, string>(metadata.Properties ?? new Dictionary<string, string>())
            };
        }
    }
}
