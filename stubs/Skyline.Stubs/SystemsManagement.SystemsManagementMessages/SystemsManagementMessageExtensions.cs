// Stand-in for the systems management message types (NationalInstruments.SystemsManagement.SystemsManagementMessages).
using NationalInstruments.Skyline.MessageBus;

namespace NationalInstruments.SystemsManagement.SystemsManagementMessages
{
    /// <summary>
    /// Turns a received message into its typed systems management message.
    /// </summary>
    public static class SystemsManagementMessageExtensions
    {
        /// <summary>
        /// Reads the message as a <see cref="SystemsManagementGetMinionsRequest"/>.
        /// </summary>
        public static SystemsManagementGetMinionsRequest ToSystemsManagementGetMinionsRequest(this GenericMessage message) =>
            message.ToMessage<SystemsManagementGetMinionsRequest>();

        /// <summary>
        /// Reads the message as a <see cref="SystemsManagementGetMinionsResponse"/>.
        /// </summary>
        public static SystemsManagementGetMinionsResponse ToSystemsManagementGetMinionsResponse(this GenericMessage message) =>
            message.ToMessage<SystemsManagementGetMinionsResponse>();

        /// <summary>
        /// Reads the message as a <see cref="SystemsManagementGetJobsRequest"/>.
        /// </summary>
        public static SystemsManagementGetJobsRequest ToSystemsManagementGetJobsRequest(this GenericMessage message) =>
            message.ToMessage<SystemsManagementGetJobsRequest>();

        /// <summary>
        /// Reads the message as a <see cref="SystemsManagementGetJobsResponse"/>.
        /// </summary>
        public static SystemsManagementGetJobsResponse ToSystemsManagementGetJobsResponse(this GenericMessage message) =>
            message.ToMessage<SystemsManagementGetJobsResponse>();

        /// <summary>
        /// Reads the message as a <see cref="SystemsManagementPopulateOrRefreshRequest"/>.
        /// </summary>
        public static SystemsManagementPopulateOrRefreshRequest ToSystemsManagementPopulateOrRefreshRequest(this GenericMessage message) =>
            message.ToMessage<SystemsManagementPopulateOrRefreshRequest>();

        /// <summary>
        /// Reads the message as a <see cref="SystemsManagementPopulateOrRefreshResponse"/>.
        /// </summary>
        public static SystemsManagementPopulateOrRefreshResponse ToSystemsManagementPopulateOrRefreshResponse(this GenericMessage message) =>
            message.ToMessage<SystemsManagementPopulateOrRefreshResponse>();

        /// <summary>
        /// Reads the message as a <see cref="SystemsManagementSaltRunnerRequest"/>.
        /// </summary>
        public static SystemsManagementSaltRunnerRequest ToSystemsManagementSaltRunnerRequest(this GenericMessage message) =>
            message.ToMessage<SystemsManagementSaltRunnerRequest>();

        /// <summary>
        /// Reads the message as a <see cref="SystemsManagementSaltRunnerResponse"/>.
        /// </summary>
        public static SystemsManagementSaltRunnerResponse ToSystemsManagementSaltRunnerResponse(this GenericMessage message) =>
            message.ToMessage<SystemsManagementSaltRunnerResponse>();

        /// <summary>
        /// Reads the message as a <see cref="SystemsManagementMinionUpdatedBroadcast"/>.
        /// </summary>
        public static SystemsManagementMinionUpdatedBroadcast ToSystemsManagementMinionUpdatedBroadcast(this GenericMessage message) =>
            message.ToMessage<SystemsManagementMinionUpdatedBroadcast>();

        /// <summary>
        /// Reads the message as a <see cref="SystemsManagementJobCompletedBroadcast"/>.
        /// </summary>
        public static SystemsManagementJobCompletedBroadcast ToSystemsManagementJobCompletedBroadcast(this GenericMessage message) =>
            message.ToMessage<SystemsManagementJobCompletedBroadcast>();

        /// <summary>
        /// Reads the message as a <see cref="SystemsManagementMetadataUpdatedBroadcast"/>.
        /// </summary>
        public static SystemsManagementMetadataUpdatedBroadcast ToSystemsManagementMetadataUpdatedBroadcast(this GenericMessage message) =>
            message.ToMessage<SystemsManagementMetadataUpdatedBroadcast>();
    }
}
