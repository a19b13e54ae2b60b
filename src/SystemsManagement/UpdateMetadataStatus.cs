namespace NationalInstruments.Skyline.AssetPerformanceManagement.SystemsManagement
{
    /// <summary>
    /// Specifies status of the Systems Management update metadata operation.
    /// </summary>
    public enum UpdateMetadataStatus
    {
        /// <summary>
        /// Indicates that the operation has ran successfully on Systems Management system controller.
        /// </summary>
        SystemControllerWithValidMetadata = 0,

        /// <summary>
        /// Indicates that operation was performed on an invalid Systems Management system controller.
        /// </summary>
        NotSystemController = 1,

        /// <summary>
        /// Indicates that the supplied metadata is invalid/incomplete.
        /// </summary>
        InvalidMetadataInRequest = 2,

        /// <summary>
        /// Indicates that the operation failed due to unexpected error.
        /// </summary>
        UnexpectedError = 3,
    }
}
