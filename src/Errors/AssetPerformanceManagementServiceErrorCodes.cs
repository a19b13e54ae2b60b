/*
 * Registers the service's error codes as static fields, each with the category
 * "AssetPerformanceManagement", the field's own name through nameof, a message and, for most, a
 * negative numeric code. Registration runs as the class's static fields are initialized, in
 * textual order. Numeric codes run from -253400 to -253444, with -253427 and -253432 not used;
 * five SaltRunner entries pass no number. Messages containing {0} carry a format placeholder.
 */
using NationalInstruments.Skyline.MessageBus;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Errors
{
    public static class AssetPerformanceManagementServiceErrorCodes
    {
        /// <summary>
        /// Code -253400 opens the range; its message points users to
        /// AssetPerformanceManagement.json in the Config directory.
        /// </summary>
        public static readonly ErrorCode InvalidConfiguration = ErrorCode.Register(
            "AssetPerformanceManagement",
            nameof(InvalidConfiguration),
            "The provided configuration is invalid. Please check AssetPerformanceManagement.json in the Config directory.",
            -253400);

        /// <summary>
        /// Generic failure for the asset listing, paired with -253402 for the calibrated-assets
        /// variant.
        /// </summary>
        public static readonly ErrorCode GetAssetsFailed = ErrorCode.Register(
            "AssetPerformanceManagement",
            nameof(GetAssetsFailed),
            "The retrieval of assets failed.",
            -253401);

        /// <summary>
        /// Counterpart of GetAssetsFailed for calibrated assets, code -253402.
        /// </summary>
        public static readonly ErrorCode GetCalibratedAssetsFailed = ErrorCode.Register(
            "AssetPerformanceManagement",
            nameof(GetCalibratedAssetsFailed),
            "The retrieval of calibrated assets failed.",
            -253402);

        /// <summary>
        /// Registered without a numeric code, like the four SaltRunner entries after it.
        /// </summary>
        public static readonly ErrorCode SaltRunnerUpdateMetadataCallFailed = ErrorCode.Register(
            "AssetPerformanceManagement",
            nameof(SaltRunnerUpdateMetadataCallFailed),
            "The update metadata SMS call did not succeed.");

        /// <summary>
        /// Its message names no property, so it says nothing about which one failed.
        /// </summary>
        public static readonly ErrorCode SaltRunnerUpdateMetadataInvalidAsset = ErrorCode.Register(
            "AssetPerformanceManagement",
            nameof(SaltRunnerUpdateMetadataInvalidAsset),
            "The provided asset has invalid properties.");

        /// <summary>
        /// The message speaks of an empty result, in contrast to the next entry, which covers no
        /// result at all.
        /// </summary>
        public static readonly ErrorCode SaltRunnerUpdateMetadataProducedEmptyResponse = ErrorCode.Register(
            "AssetPerformanceManagement",
            nameof(SaltRunnerUpdateMetadataProducedEmptyResponse),
            "The update metadata result should be populated.");

        /// <summary>
        /// Separate from the empty-response code: this one covers a call that produced no result.
        /// </summary>
        public static readonly ErrorCode SaltRunnerUpdateMetadataCallProducedNoResult = ErrorCode.Register(
            "AssetPerformanceManagement",
            nameof(SaltRunnerUpdateMetadataCallProducedNoResult),
            "The update metadata SMS call did not produce any result.");

        /// <summary>
        /// For a response that exists but cannot be parsed.
        /// </summary>
        public static readonly ErrorCode SaltRunnerUpdateMetadataProducedInvalidResponse = ErrorCode.Register(
            "AssetPerformanceManagement",
            nameof(SaltRunnerUpdateMetadataProducedInvalidResponse),
            "Could not parse the update metadata response.");
        
        /// <summary>
        /// -253403 resumes the numbered sequence after the SaltRunner entries.
        /// </summary>
        public static readonly ErrorCode GetAssetByIdentifierFailed = ErrorCode.Register(
            "AssetPerformanceManagement",
            nameof(GetAssetByIdentifierFailed),
            "The retrieval of an asset with identifier failed.",
            -253403);
        
        /// <summary>
        /// Report variant of GetAssetsFailed, -253404.
        /// </summary>
        public static readonly ErrorCode GetAssetsReportFailed = ErrorCode.Register(
            "AssetPerformanceManagement",
            nameof(GetAssetsReportFailed),
            "The retrieval of assets report failed.",
            -253404);
        
        /// <summary>
        /// Report variant of GetCalibratedAssetsFailed, -253405.
        /// </summary>
        public static readonly ErrorCode GetCalibratedAssetsReportFailed = ErrorCode.Register(
            "AssetPerformanceManagement",
            nameof(GetCalibratedAssetsReportFailed),
            "The retrieval of calibrated assets report failed.",
            -253405);
        
        /// <summary>
        /// -253406, with a fixed message that carries no file name or duration.
        /// </summary>
        public static readonly ErrorCode FileUploadTimedOut = ErrorCode.Register(
            "AssetPerformanceManagement",
            nameof(FileUploadTimedOut),
            "File upload timed out.",
            -253406);

        /// <summary>
        /// -253407; the message ties the stream to the CSV report.
        /// </summary>
        public static readonly ErrorCode CouldNotReadReportMemoryStream = ErrorCode.Register(
            "AssetPerformanceManagement",
            nameof(CouldNotReadReportMemoryStream),
            "Could not read the memory stream associated with the csv report.",
            -253407);

        /// <summary>
        /// -253408, covering failure to move the database schema to a new version.
        /// </summary>
        public static readonly ErrorCode DatabaseMigrationFailed = ErrorCode.Register(
            "AssetPerformanceManagement",
            nameof(DatabaseMigrationFailed),
            "Migrating database schema to a new version failed.",
            -253408);

        /// <summary>
        /// -253409; paired with -253410 for the report form of calibration history.
        /// </summary>
        public static readonly ErrorCode GetCalibrationHistoryFailed = ErrorCode.Register(
            "AssetPerformanceManagement",
            nameof(GetCalibrationHistoryFailed),
            "The retrieval of calibration history failed.",
            -253409);

        /// <summary>
        /// Report counterpart of GetCalibrationHistoryFailed.
        /// </summary>
        public static readonly ErrorCode GetCalibrationHistoryReportFailed = ErrorCode.Register(
            "AssetPerformanceManagement",
            nameof(GetCalibrationHistoryReportFailed),
            "The get calibration history report operation failed.",
            -253410);

        /// <summary>
        /// Single-asset availability failure, -253411; -253412 covers the multi-asset comparison.
        /// </summary>
        public static readonly ErrorCode GetAssetAvailabilityFailed = ErrorCode.Register(
            "AssetPerformanceManagement",
            nameof(GetAssetAvailabilityFailed),
            "The retrieval of asset availability failed.",
            -253411);

        /// <summary>
        /// -253412, for availability across several assets.
        /// </summary>
        public static readonly ErrorCode GetMultipleAssetsAvailabilityFailed = ErrorCode.Register(
            "AssetPerformanceManagement",
            nameof(GetMultipleAssetsAvailabilityFailed),
            "The retrieval of availability comparison failed.",
            -253412);

        /// <summary>
        /// -253413; the message limits it to inserted calibration entries.
        /// </summary>
        public static readonly ErrorCode InsertCalibrationEntryFailed = ErrorCode.Register(
            "AssetPerformanceManagement",
            nameof(InsertCalibrationEntryFailed),
            "Inserting a calibration entry for a non-NI asset failed.",
            -253413);

        /// <summary>
        /// -253414 marks a rejected request, kept apart from -253415 for a failed update.
        /// </summary>
        public static readonly ErrorCode InvalidRequestForUpdateServicePolicy = ErrorCode.Register(
            "AssetPerformanceManagement",
            nameof(InvalidRequestForUpdateServicePolicy),
            "The service policy update was unsuccessful due to the invalid request.",
            -253414);

        /// <summary>
        /// -253415, the general failure of a service policy update.
        /// </summary>
        public static readonly ErrorCode UpdateServicePolicyFailed = ErrorCode.Register(
            "AssetPerformanceManagement",
            nameof(UpdateServicePolicyFailed),
            "The service policy update failed.",
            -253415);

        /// <summary>
        /// -253416, for reading the service policy.
        /// </summary>
        public static readonly ErrorCode GetServicePolicyFailed = ErrorCode.Register(
            "AssetPerformanceManagement",
            nameof(GetServicePolicyFailed),
            "The retrieval of the service policy failed.",
            -253416);

        /// <summary>
        /// -253417, for reading how many days before a calibration due date count as approaching.
        /// </summary>
        public static readonly ErrorCode GetDaysForApproachingCalibrationDueDateFailed =
            ErrorCode.Register(
                "AssetPerformanceManagement",
                nameof(GetDaysForApproachingCalibrationDueDateFailed),
                "The retrieval of the number of days for approaching calibration due date failed.", -253417);

        /// <summary>
        /// The message bounds the date from 1/1/1976 to the current date, the same lower bound as
        /// DateTimeUtilities.MinimumValidCalibrationDate.
        /// </summary>
        public static readonly ErrorCode NonNICalibrationHasInvalidCalibrationDate = ErrorCode.Register(
            "AssetPerformanceManagement",
            nameof(NonNICalibrationHasInvalidCalibrationDate),
            "Calibration date should be in the [1/1/1976, current date] interval.",
            -253418);

        /// <summary>
        /// -253419, for a second calibration on a date the asset already has.
        /// </summary>
        public static readonly ErrorCode NonNICalibrationDoesDoesNotHaveUniqueDate = ErrorCode.Register(
            "AssetPerformanceManagement",
            nameof(NonNICalibrationDoesDoesNotHaveUniqueDate),
            "There is already an existing calibration with the same date for the asset.",
            -253419);

        /// <summary>
        /// The message states an inclusive range of 1 to 120 months.
        /// </summary>
        public static readonly ErrorCode NonNICalibrationHasInvalidRecommendedInterval = ErrorCode.Register(
             "AssetPerformanceManagement",
             nameof(NonNICalibrationHasInvalidRecommendedInterval),
             "Calibration interval should be in the [1, 120] months interval.",
             -253420);

        /// <summary>
        /// The message only asks for a date later than the calibration date;
        /// ValidationUtilities.IsNextRecommendedCalibrationDateValid by contrast expects the date
        /// plus the interval.
        /// </summary>
        public static readonly ErrorCode NonNICalibrationHasInvalidNextRecommendedDate = ErrorCode.Register(
             "AssetPerformanceManagement",
             nameof(NonNICalibrationHasInvalidNextRecommendedDate),
             "Next recommended calibration date should be later than the calibration date.",
             -253421);

        /// <summary>
        /// -253422; an empty temperature list is the case its message names.
        /// </summary>
        public static readonly ErrorCode NonNICalibrationHasInvalidTemperatureCount = ErrorCode.Register(
             "AssetPerformanceManagement",
             nameof(NonNICalibrationHasInvalidTemperatureCount),
             "Calibration information should contain at least one temperature reading.",
             -253422);

        /// <summary>
        /// The message states an inclusive range of -40 to 100 degrees Celsius.
        /// </summary>
        public static readonly ErrorCode NonNICalibrationHasInvalidTemperatureReading = ErrorCode.Register(
             "AssetPerformanceManagement",
             nameof(NonNICalibrationHasInvalidTemperatureReading),
             "Calibration temperature should be in the [-40, 100] degrees Celsius range.",
             -253423);

        /// <summary>
        /// -253424; pairs with -253429, the same restriction for deletion.
        /// </summary>
        public static readonly ErrorCode NonNICalibrationInsertIsInvalidForNIAssets = ErrorCode.Register(
            "AssetPerformanceManagement",
            nameof(NonNICalibrationInsertIsInvalidForNIAssets),
            "It is only supported to manually add external calibration data to assets that are not manufactured by NI.",
            -253424);

        /// <summary>
        /// -253425, for a calibration argument that is null.
        /// </summary>
        public static readonly ErrorCode NonNICalibrationIsNull = ErrorCode.Register(
            "AssetPerformanceManagement",
            nameof(NonNICalibrationIsNull),
            "The calibration sent for insertion cannot be null.",
            -253425);

        /// <summary>
        /// The message holds a {0} placeholder for the identifier that was not found.
        /// </summary>
        public static readonly ErrorCode NonExistingAssetWithIdentifier = ErrorCode.Register(
            "AssetPerformanceManagement",
            nameof(NonExistingAssetWithIdentifier),
            "No asset found with the specified identifier: {0}.",
            -253426);

        /// <summary>
        /// -253428; -253427 is not used among these codes.
        /// </summary>
        public static readonly ErrorCode DeleteCalibrationsFailed = ErrorCode.Register(
            "AssetPerformanceManagement",
            nameof(DeleteCalibrationsFailed),
            "The delete calibrations operation failed.",
            -253428);

        /// <summary>
        /// -253429, the deletion counterpart of -253424.
        /// </summary>
        public static readonly ErrorCode NonNIDeleteCalibrationNotAvailableForNIAssets = ErrorCode.Register(
            "AssetPerformanceManagement",
            nameof(NonNIDeleteCalibrationNotAvailableForNIAssets),
            "It is only supported to delete external calibration data for non-NI assets.",
            -253429);

        /// <summary>
        /// The message holds a {0} placeholder for the calibration Id.
        /// </summary>
        public static readonly ErrorCode DeleteCalibrationNotAvailableForCalibrationWithId = ErrorCode.Register(
            "AssetPerformanceManagement",
            nameof(DeleteCalibrationNotAvailableForCalibrationWithId),
            "Could not delete calibration with Id: {0}.",
            -253430);

        /// <summary>
        /// -253431; -253432 is not used among these codes.
        /// </summary>
        public static readonly ErrorCode InvalidFilterOperator = ErrorCode.Register(
            "AssetPerformanceManagement",
            nameof(InvalidFilterOperator),
            "Invalid operator for filter.",
            -253431);
        
        /// <summary>
        /// -253433, count form of GetAssetsFailed.
        /// </summary>
        public static readonly ErrorCode GetAssetsCountFailed = ErrorCode.Register(
            "AssetPerformanceManagement",
            nameof(GetAssetsCountFailed),
            "Get Assets Count Operation failed.",
            -253433);
        
        /// <summary>
        /// -253434, count form of GetCalibratedAssetsFailed.
        /// </summary>
        public static readonly ErrorCode GetCalibratedAssetsCountFailed = ErrorCode.Register(
            "AssetPerformanceManagement",
            nameof(GetCalibratedAssetsCountFailed),
            "Get Calibrated Assets Count operation failed.",
            -253434);

        /// <summary>
        /// The message holds a {0} placeholder for the keyword; by comparison IsKeywordValid in
        /// ValidationUtilities rejects only null or empty text.
        /// </summary>
        public static readonly ErrorCode InvalidKeywordInUpdateMetadataRequest = ErrorCode.Register(
                "AssetPerformanceManagement",
                nameof(InvalidKeywordInUpdateMetadataRequest),
                "Invalid keyword value: {0}",
                -253435);

        /// <summary>
        /// {0} placeholder for the pair; IsMetadataPropertyValid by comparison needs a non-empty
        /// key and a non-null value.
        /// </summary>
        public static readonly ErrorCode InvalidPropertyInUpdateMetadataRequest = ErrorCode.Register(
                "AssetPerformanceManagement",
                nameof(InvalidPropertyInUpdateMetadataRequest),
                "Invalid property key or value: {0}.",
                -253436);

        /// <summary>
        /// Kept separate from the per-item codes above: its message covers the case where every
        /// metadata item was invalid.
        /// </summary>
        public static readonly ErrorCode InvalidMetadataInUpdateMetadataRequest = ErrorCode.Register(
                "AssetPerformanceManagement",
                nameof(InvalidMetadataInUpdateMetadataRequest),
                "All asset metadata contained in the request was invalid.",
                -253437);

        /// <summary>
        /// -253438, the general failure of the metadata update for an asset.
        /// </summary>
        public static readonly ErrorCode UpdateMetadataForAssetFailed = ErrorCode.Register(
                "AssetPerformanceManagement",
                nameof(UpdateMetadataForAssetFailed),
                "The update metadata for asset operation failed.",
                -253438);

        /// <summary>
        /// -253439, for building an availability model with no asset identifier.
        /// </summary>
        public static readonly ErrorCode AssetWithAvailabilityDataModelBuiltWithNoIdentifier = ErrorCode.Register(
                "AssetPerformanceManagement",
                nameof(AssetWithAvailabilityDataModelBuiltWithNoIdentifier),
                "Could not build availability model without asset identifier.",
                -253439);

        /// <summary>
        /// -253440, for deleting assets.
        /// </summary>
        public static readonly ErrorCode DeleteAssetsFailed = ErrorCode.Register(
            "AssetPerformanceManagement",
            nameof(DeleteAssetsFailed),
            "The delete assets operation failed.",
            -253440);

        /// <summary>
        /// -253441, report of location history.
        /// </summary>
        public static readonly ErrorCode GetLocationHistoryReportFailed = ErrorCode.Register(
            "AssetPerformanceManagement",
            nameof(GetLocationHistoryReportFailed),
            "The get location history report operation failed.",
            -253441);

        /// <summary>
        /// The message holds a {0} placeholder for the rejected identifier.
        /// </summary>
        public static readonly ErrorCode InvalidAssetIdentifier = ErrorCode.Register(
            "AssetPerformanceManagement",
            nameof(InvalidAssetIdentifier),
            "Asset identifier is invalid: {0}.",
            -253442);

        /// <summary>
        /// The message names no bounds; IsTimespanValid by comparison requires the start strictly
        /// before the end.
        /// </summary>
        public static readonly ErrorCode InvalidTimeSpan = ErrorCode.Register(
            "AssetPerformanceManagement",
            nameof(InvalidTimeSpan),
            "The provided time span is invalid.",
            -253443);

        /// <summary>
        /// -253444, the highest code in this class.
        /// </summary>
        public static readonly ErrorCode NotEnoughValidAssetIdentifiers = ErrorCode.Register(
            "AssetPerformanceManagement",
            nameof(NotEnoughValidAssetIdentifiers),
            "Not enough valid asset identifiers.",
            -253444);
    }
}
