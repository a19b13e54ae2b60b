/*
 * Sends an asset's keywords and properties to its minion through a salt runner call and turns the
 * reply into a typed response. The public method first checks that the asset has a location with
 * both a minion id and a resource URI. It then builds the request, runs it synchronously and
 * checks the status code and that a result is present. Finally it deserializes the result's JSON
 * output. Each failing stage raises its own error code.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using NationalInstruments.Skyline.AssetPerformanceManagement.Asset.Model;
using NationalInstruments.Skyline.AssetPerformanceManagement.Errors;
using NationalInstruments.Skyline.AssetPerformanceManagement.Location.Model;
using NationalInstruments.Skyline.SkylineUtilities.SystemsManagement;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.SystemsManagement
{
    internal class MetadataSynchronizer : IMetadataSynchronizer
    {
        /// <summary>
        /// Name of the runner function invoked; its arguments are passed by position in the order
        /// minion id, resource URI, keywords, properties.
        /// </summary>
        public const string UpdateMetadataSaltRunnerFunction = "nisysmgmt.set_system_keywords_and_properties";
        /// <summary>
        /// Only a status code equal to this value is accepted by ValidateSaltRunnerResponse; any
        /// other code raises the call-failed error.
        /// </summary>
        public const int SaltRunnerSuccessfulResponse = 0;

        private readonly ISaltRunner _saltRunner;

        public MetadataSynchronizer(ISaltRunner saltRunner)
        {
            _saltRunner = saltRunner;
        }

        /// <summary>
        /// Synchronizes given keywords and properties to the given asset's minion
        /// </summary>
        /// <param name="asset">Asset the updated keywords and properties should be applied to</param>
        /// <param name="keywords">Keywords which should be updated on the given Asset's minion</param>
        /// <param name="properties">Properties to be updated on the given Asset's minion</param>
        /// <returns><see cref="SystemsManagementUpdateMetadataResponse"/> the response message of AMP-SME handshake if it succeeded or exception
        /// if the handshake failed</returns>
        public SystemsManagementUpdateMetadataResponse SynchronizeAssetMetadata(AssetModel asset, IEnumerable<string> keywords, IDictionary<string, string> properties)
        {
            // Checked before any call is made, and reported as ArgumentException rather than
            // OperationException, so invalid input is distinguishable from a failed call.
            if(IsAssetInvalid(asset))
            {
                throw new ArgumentException(AssetPerformanceManagementServiceErrorCodes.SaltRunnerUpdateMetadataInvalidAsset.Message);
            }

            var saltRunnerRequest = CreateSaltRunnerRequest(asset.Location.MinionId, asset.Location.ResourceUri, keywords, properties);

            var saltRunnerResponse = _saltRunner.Run(saltRunnerRequest);

            ValidateSaltRunnerResponse(saltRunnerResponse);

            return ParseUpdateMetadataResult(saltRunnerResponse.Result.SerializedOutputData);
        }

        private static bool IsAssetInvalid(AssetModel asset)
        {
            // Empty strings count as missing, the same as null.
            return asset == null ||
                   asset.Location == null ||
                   string.IsNullOrEmpty(asset.Location.MinionId) ||
                   string.IsNullOrEmpty(asset.Location.ResourceUri);
        }

        private SaltRunnerRequest CreateSaltRunnerRequest(string minionId, string resourceUri, IEnumerable<string> keywords, IDictionary<string, string> properties)
        {
            var saltRunnerRequest = new SaltRunnerRequest
            {
                Function = UpdateMetadataSaltRunnerFunction,
                Arguments = new object[] { minionId, resourceUri, keywords, properties }
            };

            return saltRunnerRequest;
        }

        private void ValidateSaltRunnerResponse(SaltRunnerResponse response)
        {
            if (response.StatusCode != SaltRunnerSuccessfulResponse)
            {
                throw new OperationException(AssetPerformanceManagementServiceErrorCodes.SaltRunnerUpdateMetadataCallFailed);
            }

            // A success status with no result still fails, which lets ParseUpdateMetadataResult
            // read Result.SerializedOutputData without checking Result for null.
            if (response.Result == null)
            {
                throw new OperationException(AssetPerformanceManagementServiceErrorCodes.SaltRunnerUpdateMetadataCallProducedNoResult);
            }
        }

        private SystemsManagementUpdateMetadataResponse ParseUpdateMetadataResult(string serializedResult)
        {
            try
            {
                // This OperationException is not a JsonException, so it passes through the catch
                // below unchanged; only malformed JSON becomes the invalid-response error.
                if (string.IsNullOrEmpty(serializedResult))
                {
                    throw new OperationException(AssetPerformanceManagementServiceErrorCodes.SaltRunnerUpdateMetadataProducedEmptyResponse);
                }

                // A JSON literal null deserializes to null and is returned as is.
                return JsonConvert.DeserializeObject<SystemsManagementUpdateMetadataResponse>(serializedResult);
            }
            catch (JsonException)
            {
                throw new OperationException(AssetPerformanceManagementServiceErrorCodes.SaltRunnerUpdateMetadataProducedInvalidResponse);
            }
        }
    }
}
