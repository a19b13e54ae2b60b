using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using NationalInstruments.Skyline.AssetPerformanceManagement.Core;
using NationalInstruments.Skyline.AssetPerformanceManagement.Repository.Asset;
using NationalInstruments.Skyline.AssetPerformanceManagement.Repository.Asset.Model;
using NationalInstruments.Skyline.Core;
using NationalInstruments.Skyline.MessageBus;
using NationalInstruments.Skyline.MessageBus.Interfaces;
using NationalInstruments.SystemApi;
using NationalInstruments.SystemsManagement;
using NationalInstruments.SystemsManagement.Sms;
using AttributeTag = NationalInstruments.SystemApi.AttributeTag;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.SystemsManagement
{
    /// <summary>
    /// Unfortunate wrapper required until SMS implements IReadOnlyMinion on their end
    /// </summary>
    internal class MinionWrapper
    {
        /// <summary>
        /// Keys for <see cref="Minion" /> grains used to populate system assets
        /// </summary>
        private const string HostNameGrainsKey = "localhost";

        /// <summary>
        /// The minion reference
        /// </summary>
        private readonly Minion _minion;

        /// <summary>
        /// The systems manager reference
        /// </summary>
        private readonly ISystemsManager _systemsManager;

        /// <summary>
        /// The Trace Logger
        /// </summary>
        private readonly TracePoint _refreshJobTracePoint;

        /// <summary>
        /// The Trace Logger
        /// </summary>
        private readonly TracePoint _createAssetTracePoint;

        /// <summary>
        /// Initializes a new instance of the <see cref="MinionWrapper" /> class.
        /// </summary>
        /// <param name="minion">The minion reference.</param>
        /// <param name="systemsManager">The systems manager reference.</param>
        /// <param name="traceLogger">The trace logger.</param>
        public MinionWrapper(Minion minion, ISystemsManager systemsManager, ITraceLogger traceLogger)
        {
            // The logger is kept as a property so callers and the trace points share one instance;
            // both trace points are made here once rather than on each log call.
            TraceLogger = traceLogger;
            _refreshJobTracePoint = traceLogger.MakeTracePoint("ApmRefreshJob");
            _createAssetTracePoint = traceLogger.MakeTracePoint("ApmCreateAssetFromMinion");

            _minion = minion;
            _systemsManager = systemsManager;
        }

        /// <summary>
        /// Gets the trace logger.
        /// </summary>
        /// <value>
        /// The trace logger.
        /// </value>
        public ITraceLogger TraceLogger { get; }

        /// <summary>
        /// Extracts the hostname from a Minions grain collection.
        /// </summary>
        /// <param name="minion">The minion to extract the grain from.</param>
        /// <returns>The hostname if found or string.Empty if not found.</returns>
        public static string TryGetSystemName(Minion minion)
        {
            // Starts as an empty string for grains that are null; a missing grain leaves null,
            // which the return turns into string.Empty. The cast throws if the grains are not a
            // Dictionary of string to object, and the final cast throws if the stored value is not
            // a string.
            object result = string.Empty;
            ((Dictionary<string, object>)minion.Grains)?.TryGetValue(HostNameGrainsKey, out result);
            return (string)result ?? string.Empty;
        }

        /// <summary>
        /// Gets all assets so 'fast' properties only, using sms cached values.
        /// </summary>
        /// <returns>
        /// All the assets on the minion with only 'fast' properties
        /// </returns>
        public IEnumerable<AssetEntry> GetAllAssetsWithFastProperties()
        {
            // The bags come from the values already cached on the minion; no job is sent to the
            // system here.
            var allAssetPropertyBags = GetAssetBags();

            return CreateAssetEntriesFromBags(allAssetPropertyBags);
        }

        /// <summary>
        /// Creates the asset entries from bags.
        /// </summary>
        /// <param name="assetBags">The asset bags.</param>
        /// <returns>The asset entry based upon the bags.</returns>
        private IEnumerable<AssetEntry> CreateAssetEntriesFromBags(IEnumerable<PropertyBagWithResourceUri> assetBags)
        {
            var assetEntries = new List<AssetEntry>();
            // The map is built before the loop because any asset bag may be the parent of any
            // other, whatever their order in the list.
            var providesLinkNameToParentNameMap = GetProvidesLinkNameToParentNameMapping(assetBags);

            foreach (var assetBag in assetBags)
            {
                // An empty parent name means no bag provides the link this bag connects to.
                var parentName = GetParentNameFromConnectionMapping(assetBag, providesLinkNameToParentNameMap);
                try
                {
                    // A bag that fails with InvalidOperationException is logged and skipped, so
                    // one bad asset does not drop the others; other exception types still
                    // propagate.
                    var assetEntry = CreateAssetEntry(assetBag, parentName);
                    assetEntries.Add(assetEntry);
                }
                catch (InvalidOperationException e)
                {
                    TraceLogger.Log(_createAssetTracePoint, $"Could not create asset from minion with id {_minion.Id}. {e.Message}.");
                }
            }
            return assetEntries;
        }

        private IDictionary<string, string> GetProvidesLinkNameToParentNameMapping(IEnumerable<PropertyBagWithResourceUri> assetBags)
        {
            // ToDictionary throws ArgumentException if two bags provide the same link name, so
            // provided link names must be unique on a minion. Bags with an empty link name are
            // filtered out first, so they cannot collide.
            return assetBags.Where(BagHasPopulatedProvidesLinkName).ToDictionary(GetProvidesLinkName, GetDriverUserAlias);
        }

        private bool BagHasPopulatedProvidesLinkName(PropertyBagWithResourceUri assetBag)
        {
            return !string.IsNullOrEmpty(GetProvidesLinkName(assetBag));
        }

        private string GetProvidesLinkName(PropertyBagWithResourceUri assetBag)
        {
            return assetBag.Bag.GetPropertyOrDefault(AttributeTag.ProvidesLinkName, string.Empty);
        }

        private string GetDriverUserAlias(PropertyBagWithResourceUri assetBag)
        {
            return assetBag.Bag.GetPropertyOrDefault(AttributeTag.DriverUserAlias0, string.Empty);
        }
        
        private string GetParentNameFromConnectionMapping(PropertyBagWithResourceUri assetBag, IDictionary<string, string> possibleParents)
        {
            var result = string.Empty;

            // A bag with no ConnectsToLinkName looks up the empty string, which never matches
            // because empty link names were left out of the map.
            if (possibleParents.TryGetValue(GetConnectsToLinkName(assetBag), out var possibleResult))
            {
                result = possibleResult;
            }
            return result;
        }

        private string GetConnectsToLinkName(PropertyBagWithResourceUri assetBag)
        {
            return assetBag.Bag.GetPropertyOrDefault(AttributeTag.ConnectsToLinkName, string.Empty);
        }

        /// <summary>
        /// Gets all assets fast and slow properties asynchronous.
        /// </summary>
        /// <param name="retryPolicy">The Job Retry Policy</param>
        /// <returns>All the assets on the minion with all properties</returns>
        public async Task<IEnumerable<AssetEntry>> GetAllAssetsFastAndSlowPropertiesAsync(JobRetryPolicy retryPolicy)
        {
            var fastPropertyTags = SysApiUtilities.FastPropertyTags;
            var slowPropertyTags = SysApiUtilities.SlowPropertyTags;

            // Materialised with ToList so the refresh job writes into the same bag instances that
            // are later turned into entries; a lazy query would re-run the filter each time it is
            // enumerated.
            var propertyBagsWithResourceUris = GetAssetBags().ToList();

            var jobRequestData = GetJobRequestDataForProperties(propertyBagsWithResourceUris, fastPropertyTags, slowPropertyTags);
            await ObtainPropertiesFromAssetsAsync(jobRequestData, propertyBagsWithResourceUris, retryPolicy);

            return CreateAssetEntriesFromBags(propertyBagsWithResourceUris);
        }

        /// <summary>
        /// Gets the job request data for the properties the minion needs.
        /// </summary>
        /// <param name="propertyBagsWithResourceUris">All the resource URIs and their corresponding property bags.</param>
        /// <param name="fastPropertyTagsThatMayBeMissing">The fast property tags that may be missing.</param>
        /// <param name="slowPropertyTags">The slow property tags.</param>
        /// <returns>List of <see cref="ResourceTags" /> to request from the Minion.</returns>
        private IEnumerable<ResourceTags> GetJobRequestDataForProperties(IEnumerable<PropertyBagWithResourceUri> propertyBagsWithResourceUris, IEnumerable<AttributeTag> fastPropertyTagsThatMayBeMissing, IEnumerable<AttributeTag> slowPropertyTags)
        {
            var jobRequestData = new List<ResourceTags>();
            foreach (var resource in propertyBagsWithResourceUris)
            {
                // Fast tags are asked for only when the cached bag lacks them, while slow tags are
                // always asked for. Every asset therefore gets an entry, even one with nothing
                // missing.
                var allTagsToGet = fastPropertyTagsThatMayBeMissing
                    .Where(tag => !resource.Bag.ContainsProperty(tag))
                    .Concat(slowPropertyTags);

                jobRequestData.Add(new ResourceTags(resource.ResourceUri, allTagsToGet));
            }

            return jobRequestData;
        }

        /// <summary>
        /// Obtains the properties from assets asynchronously.
        /// </summary>
        /// <param name="jobRequestData">Nonempty collection of job request data.</param>
        /// <param name="propertyBagsWithResourceUris">All the URIs from resources and their corresponding property bags.</param>
        /// <param name="retryPolicy">The Job Retry Policy</param>
        private async Task ObtainPropertiesFromAssetsAsync(IEnumerable<ResourceTags> jobRequestData, IEnumerable<PropertyBagWithResourceUri> propertyBagsWithResourceUris, JobRetryPolicy retryPolicy)
        {
            // Skips the job when the system is not reachable or there is nothing to request; the
            // bags are then used with their cached values.
            if (!IsValidStateForRefreshJob(jobRequestData))
            {
                return;
            }

            // Set only by a successful attempt. If every attempt fails it stays null, and the
            // cached bags are returned unchanged.
            IEnumerable<PropertyBagWithResourceUri> obtainedResources = null;

            TraceLogger.Log(_refreshJobTracePoint, $"Issuing a refresh job for {_minion.Id}");
            await ActionHelpers.DoActionWithRetries(async () =>
            {
                // The timeout is applied to each attempt, and the retry policy decides how many
                // attempts are made.
                var smsConfiguration = new JobOptions { Timeout = 60 };
                var populateJobResult = await SmsModule.PopulateOrRefreshAsync(_systemsManager, _minion.Id, jobRequestData, smsConfiguration);
                if (PopulateJobSucceeded(populateJobResult))
                {
                    obtainedResources = populateJobResult.Resources;
                }
                else
                {
                    // A failed result is only logged and does not throw, so this attempt is not
                    // retried.
                    TraceLogger.Log(_refreshJobTracePoint, $"Refresh Properties Job Failed for {_minion.Id} with code {populateJobResult.ReturnCode}");
                }
            }, retryPolicy);

            // If there is nothing new, no further action is required
            if (obtainedResources == null)
            {
                return;
            }

            foreach (var obtainedBagWithResourceUri in obtainedResources)
            {
                // First throws InvalidOperationException if the job returns a URI that was not in
                // the request. Matching uses == on the URI values.
                UpdateResourceWithObtainedBag(
                    propertyBagsWithResourceUris
                        .First(r => r.ResourceUri == obtainedBagWithResourceUri.ResourceUri).Bag,
                    obtainedBagWithResourceUri.Bag);
            }
        }

        /// <summary>
        /// Populates the job passed.
        /// </summary>
        /// <param name="populateJobResult">The PopulateOrRefresh job result.</param>
        /// <returns> If the job succeeded or not </returns>
        private static bool PopulateJobSucceeded(PopulateOrRefreshFunctionResult populateJobResult)
        {
            // A job can report Success yet carry a negative return code; both checks must pass.
            return populateJobResult.Success && populateJobResult.ReturnCode >= 0;
        }

        /// <summary>
        /// Determines if the refresh properties job is a valid operation to perform.
        /// </summary>
        /// <param name="jobRequestData">List of job request data to refresh. This can be empty.</param>
        /// <returns>Returns true or false if it is valid or not.</returns>
        private bool IsValidStateForRefreshJob(IEnumerable<ResourceTags> jobRequestData)
        {
            // If the state is not connected or the job is empty, we do not want to do anything because it will fail for sure.
            return SystemsManagementHelper.IsSystemConnected(_minion.ConnectionInformation.State) && jobRequestData.Any();
        }

        /// <summary>
        /// Updates the resource passed in with the obtained bag passed in.
        /// </summary>
        /// <param name="propertyBag">Single <see cref="PropertyBag" /> for sms refresh to use to update the bag .</param>
        /// <param name="assetBag">The obtained <see cref="NationalInstruments.SystemApi.PropertyBag" />.</param>
        private static void UpdateResourceWithObtainedBag(PropertyBag propertyBag, IReadOnlyPropertyBag assetBag)
        {
            foreach (var tag in assetBag.AttributeTags)
            {
                // Each returned property overwrites the cached value with the same tag; tags that
                // were not returned keep their cached values.
                propertyBag.SetProperty(tag, assetBag.GetProperty(tag), true);
            }
        }

        private bool IsAssetBag(IReadOnlyPropertyBag assetBag)
        {
            // An asset must have a serial number, be a device and not be simulated. A missing
            // ItemIsDevice counts as false and excludes the bag; a missing SimulatedVirtual counts
            // as false and keeps it.
            return !string.IsNullOrEmpty(assetBag.GetPropertyOrDefault(AttributeTag.SerialNumber, string.Empty)) &&
                   assetBag.GetPropertyOrDefault(AttributeTag.ItemIsDevice, false) &&
                   !assetBag.GetPropertyOrDefault(AttributeTag.SimulatedVirtual, false);
        }

        /// <summary>
        /// Creates the asset item based upon the passed in property bag
        /// </summary>
        /// <param name="propertyBagWithResourceUri">The property bag with resource URI.</param>
        /// <param name="parentName">The name of the parent asset.</param>
        /// <returns>
        /// Asset Item based upon the passed in bag
        /// </returns>
        private AssetEntry CreateAssetEntry(PropertyBagWithResourceUri propertyBagWithResourceUri, string parentName)
        {
            // The hostname is read again for each entry; it is empty when the minion has no grain
            // for it.
            var hostname = TryGetSystemName(_minion);
            return AssetEntry.CreateBuilder().FromPropertyBag(propertyBagWithResourceUri, _minion.Id, hostname, parentName, _minion.ConnectionInformation.State).Build();
        }

        /// <summary>
        /// Gets all the identifiers of the assets.
        /// </summary>
        /// <param name="presentOnly">if set to <c>true</c> [present only].</param>
        /// <returns>
        /// The list of asset identifiers that where monitored for the specified minionId
        /// </returns>
        public IEnumerable<string> GetAllAssetsIdentifiers(bool presentOnly)
        {
            var resourceBags = GetAssetBags();
            if (presentOnly)
            {
                // Applied before the identifiers are computed, so absent assets are never computed
                // at all.
                resourceBags = resourceBags.Where(IsAssetPresent);
            }

            var identifiers = new List<string>();
            foreach (var resourceBag in resourceBags)
            {
                try
                {
                    var identifier = ComputeAssetIdentifier(resourceBag.Bag);
                    identifiers.Add(identifier);
                }
                catch (InvalidOperationException e)
                {
                    TraceLogger.Log(_createAssetTracePoint, $"Could not create asset identifier from minion with id {_minion.Id}. {e.Message}.");
                }
            }
            return identifiers;
        }

        /// <summary>
        /// Computes the asset unique identifier.
        /// </summary>
        /// <param name="assetBag">The asset bag</param>
        /// <returns>
        /// The unique identifier for the specified asset
        /// </returns>
        private string ComputeAssetIdentifier(IReadOnlyPropertyBag assetBag)
        {
            // The reads below throw InvalidCastException, not InvalidOperationException, if a
            // property has an unexpected type, and the caller's catch does not handle that.
            var modelNumber = assetBag.GetModelNumberOrDefault();
            var modelName = assetBag.GetPropertyOrDefault(AttributeTag.ModelName, string.Empty);
            var serialNumber = assetBag.GetPropertyOrDefault(AttributeTag.SerialNumber, string.Empty);
            var vendorNumber = assetBag.GetPropertyOrDefault(AttributeTag.VendorNumber, 0u);
            var vendorName = assetBag.GetPropertyOrDefault(AttributeTag.VendorName, string.Empty);
            // A bag without a bus type gets 0, which is cast to AttrBusType like any other stored
            // value.
            var busType = (AttrBusType)assetBag.GetPropertyOrDefault(AttributeTag.ProvidesBusType, 0u);

            var builder = new AssetIdentifierBuilder();

            return builder
                .WithModelName(modelName)
                .WithModelNumber(modelNumber)
                .WithSerialNumber(serialNumber)
                .WithVendorName(vendorName)
                .WithVendorNumber(vendorNumber)
                .WithBusType(busType)
                .Build();
        }

        /// <summary>
        /// Gets the asset bags.
        /// </summary>
        /// <returns>The property bags of the minion that describe assets.</returns>
        private IEnumerable<PropertyBagWithResourceUri> GetAssetBags()
        {
            // Lazy: each enumeration re-reads the minion's bags and filters them again.
            return _minion.BagsWithResourceUris.Where(resourceBag => IsAssetBag(resourceBag.Bag));
        }

        private bool IsAssetPresent(PropertyBagWithResourceUri resourceBag)
        {
            // A bag with no IsPresentStatus defaults to Present, so assets of unknown presence are
            // counted as present.
            const int present = (int) IsPresentStatus.Present;
            var presentStatusFromBag = resourceBag.Bag.GetPropertyOrDefault(AttributeTag.IsPresentStatus, present);
            return presentStatusFromBag == present;
        }
    }
}
