using NationalInstruments.Skyline.MessageBus;
using System.Net;

namespace NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.Errors
{
    /// <summary>
    /// Defines error codes that may be thrown by the Asset Performance Management Rule Engine Service.
    /// </summary>
    public static class AssetPerformanceManagementRuleEngineServiceErrorCodes
    {
        /// <summary>
        /// Error thrown from within the service if it cannot start up due to failing to read/validate the configuration.
        /// </summary>
        public static readonly ErrorCode InvalidConfiguration = ErrorCode.Register(
            "AssetPerformanceManagementRuleEngine",
            "InvalidConfiguration",
            "The provided configuration is invalid. Please check AssetPerformanceManagementRuleEngine.json in the Config directory.",
            -254050);

        /// <summary>
        /// Error thrown when the retrieval of a calibration rule fails unexpectedly by identifier.
        /// </summary>
        public static readonly ErrorCode GetCalibrationRuleByIdentifierFailed = ErrorCode.Register(
            "AssetPerformanceManagementRuleEngine",
            "GetCalibrationRuleByIdentifierFailed",
            "The retrieval of a calibration rule failed unexpectedly for rule with ID: {0}",
            -254051);

        /// <summary>
        /// Error thrown from within the service if there was a problem initializing the default calibration rule.
        /// </summary>
        public static readonly ErrorCode DefaultCalibrationRuleInitializationFailed = ErrorCode.Register(
            "AssetPerformanceManagementRuleEngine",
            "DefaultCalibrationRuleInitializationFailed",
            "There was an error initializing the default calibration rule.");

        /// <summary>
        /// Error thrown from within the service if there was a problem running the calibration rules.
        /// </summary>
        public static readonly ErrorCode RunCalibrationRulesFailed = ErrorCode.Register(
            "AssetPerformanceManagementRuleEngine",
            "RunCalibrationRulesFailed",
            "There was an error running the calibration rules.");

        /// <summary>
        /// Error thrown when notification strategies creation by the metadata strategy is unsuccessful.
        /// </summary>
        public static readonly ErrorCode NotificationStrategiesCreationFailed = ErrorCode.Register(
            "AssetPerformanceManagementRuleEngine",
            "NotificationStrategiesCreationFailed",
            "Notification strategies creation was unsuccessful.");

        /// <summary>
        /// Error for failing to get a Notification Strategy.
        /// </summary>
        public static readonly ErrorCode NotificationStrategyRetrievalFailed = ErrorCode.Register(
            "AssetPerformanceManagementRuleEngine",
            "NotificationStrategyRetrievalFailed",
            "Notification strategy retrieval was unsuccessful.");

        /// <summary>
        /// Error for failing to find the directory holding the notification strategy files.
        /// </summary>
        public static readonly ErrorCode NotificationStrategiesDirectoryNotFound = ErrorCode.Register(
            "AssetPerformanceManagementRuleEngine",
            "NotificationStrategiesDirectoryNotFound",
            "Notification strategies directory was not found.");

        /// <summary>
        /// Error for the attempt to read an empty notification strategy file.
        /// </summary>
        public static readonly ErrorCode NotificationStrategyEmptyFile = ErrorCode.Register(
            "AssetPerformanceManagementRuleEngine",
            "NotificationStrategyEmptyFile",
            "Parsed notification strategy file was empty.");

        /// <summary>
        /// Error that is thrown if the file cannot be read for notification strategy.
        /// </summary>
        public static readonly ErrorCode NotificationStrategyFileReadError = ErrorCode.Register(
            "AssetPerformanceManagementRuleEngine",
            "NotificationStrategyFileReadError",
            "Error reading notification strategy file.");

        /// <summary>
        /// Error that is thrown if the file cannot be deserialized.
        /// </summary>
        public static readonly ErrorCode NotificationStrategyFileDeserializationFailed = ErrorCode.Register(
            "AssetPerformanceManagementRuleEngine",
            "NotificationStrategyFileDeserializationFailed",
            "Error deserializing notification strategy file.");

        /// <summary>
        /// Error for failing to find a file by id for a specific notification strategy.
        /// </summary>
        public static readonly ErrorCode NotificationStrategyFileNotFound = ErrorCode.Register(
            "AssetPerformanceManagementRuleEngine",
            "NotificationStrategyFileNotFound",
            "Notification strategy file was not found.");

        /// <summary>
        /// Error thrown when there is an error retrieving the Query Assets response.
        /// </summary>
        public static readonly ErrorCode HandleCallbackForQueryAssetsError = ErrorCode.Register(
            "AssetPerformanceManagementRuleEngine",
            "HandleCallbackForQueryAssetsError",
            "There was an error retrieving the Query Assets response from the Asset Performance Management service.");

        /// <summary>
        /// Error for failing to get calibration rules.
        /// </summary>
        public static readonly ErrorCode GetCalibrationRulesFailed = ErrorCode.Register(
            "AssetPerformanceManagementRuleEngine",
            "GetCalibrationRulesFailed",
            "The retrieval of calibration rules failed.",
            -254052);

        /// <summary>
        /// Error thrown from within the service if the provided calibration rule ID is invalid.
        /// </summary>
        public static readonly ErrorCode InvalidCalibrationRuleId = ErrorCode.Register(
            "AssetPerformanceManagementRuleEngine",
            "InvalidCalibrationRuleId",
            "Invalid calibration rule ID: {0}",
            HttpStatusCode.BadRequest,
            -254053);

        /// <summary>
        /// Error thrown from within the service if the specified calibration rule is not found.
        /// </summary>
        public static readonly ErrorCode CalibrationRuleNotFound = ErrorCode.Register(
            "AssetPerformanceManagementRuleEngine",
            "CalibrationRuleNotFound",
            "Cannot find calibration rule with ID: {0}",
            HttpStatusCode.NotFound,
            -254054);

        /// <summary>
        /// Error thrown from within the service if none of the specified calibration rule ids are found.
        /// </summary>
        public static readonly ErrorCode NoCalibrationRuleFound = ErrorCode.Register(
            "AssetPerformanceManagementRuleEngine",
            "NoCalibrationRuleFound",
            "Cannot find any of the calibration rule ids.",
            HttpStatusCode.NotFound,
            -254055);

        /// <summary>
        /// Error thrown when the replacement of a calibration rule fails.
        /// </summary>
        public static readonly ErrorCode ReplaceCalibrationRuleFailed = ErrorCode.Register(
            "AssetPerformanceManagementRuleEngine",
            "ReplaceCalibrationRuleFailed",
            "Replacing calibration rule failed unexpectedly for rule with ID: {0}",
            -254056);

        /// <summary>
        /// Error thrown when the setting rules state unexpectedly fails.
        /// </summary>
        public static readonly ErrorCode SetRulesStateFailed = ErrorCode.Register(
            "AssetPerformanceManagementRuleEngine",
            "SetRulesStateFailed",
            "Setting the rules state failed unexpectedly.",
            -254057);

        /// <summary>
        /// Error thrown from within the service if all of the specified calibration rule ids are corrupted.
        /// </summary>
        public static readonly ErrorCode CorruptedCalibrationRuleIds = ErrorCode.Register(
            "AssetPerformanceManagementRuleEngine",
            "CorruptedCalibrationRuleIds",
            "All of the provided calibration rule ids are corrupted",
            HttpStatusCode.BadRequest,
            -254058);

        /// <summary>
        /// Error thrown from within the service if all of the specified calibration rule ids are valid and 
        /// none of the provided calibration rule ids needs to be updated.
        /// </summary>
        public static readonly ErrorCode InvalidSetRulesStateRequest = ErrorCode.Register(
            "AssetPerformanceManagementRuleEngine",
            "InvalidSetRulesStateRequest",
            "All provided rule IDs are invalid.",
            HttpStatusCode.BadRequest,
            -254059);

        /// <summary>
        /// Error thrown when trying to create an address group with an address group that is null.
        /// </summary>
        public static readonly ErrorCode CreateAddressGroupIsNullRequestError = ErrorCode.Register(
            "AssetPerformanceManagementRuleEngine",
            "CreateAddressGroupIsNullRequestError",
            "The request to the Notification service to create an address group failed because the provided address group was null.");

        /// <summary>
        /// Error thrown when the request to create an address group fails.
        /// </summary>
        public static readonly ErrorCode CreateAddressGroupRequestError = ErrorCode.Register(
            "AssetPerformanceManagementRuleEngine",
            "CreateAddressGroupRequestError",
            "The request to the Notification service to create an address group failed.");

        /// <summary>
        /// Error thrown when trying to create a message template with a message template that is null.
        /// </summary>
        public static readonly ErrorCode CreateMessageTemplateIsNullRequestError = ErrorCode.Register(
            "AssetPerformanceManagementRuleEngine",
            "CreateMessageTemplateIsNullRequestError",
            "The request to the Notification service to create a message template failed because the provided message template was null.");

        /// <summary>
        /// Error thrown when the request to create a message template fails.
        /// </summary>
        public static readonly ErrorCode CreateMessageTemplateRequestError = ErrorCode.Register(
            "AssetPerformanceManagementRuleEngine",
            "CreateMessageTemplateRequestError",
            "The request to the Notification service to create a message template failed.");

        /// <summary>
        /// Error thrown when the request to create a notification strategy fails.
        /// </summary>
        public static readonly ErrorCode CreateNotificationStrategyRequestError = ErrorCode.Register(
            "AssetPerformanceManagementRuleEngine",
            "CreateNotificationStrategyRequestError",
            "The request to the Notification service to create a notification strategy failed.");

        /// <summary>
        /// Error thrown when trying to request a notification strategy with an empty id.
        /// </summary>
        public static readonly ErrorCode RequestNotificationStrategyWithEmptyIdError = ErrorCode.Register(
            "AssetPerformanceManagementRuleEngine",
            "RequestNotificationStrategyWithEmptyIdError",
            "The request to the Notification service to retrieve a notification strategy failed because the provided id is null or empty.");

        /// <summary>
        /// Error thrown when the request for a notification strategy with an id fails.
        /// </summary>
        public static readonly ErrorCode RequestNotificationStrategyWithIdError = ErrorCode.Register(
            "AssetPerformanceManagementRuleEngine",
            "RequestNotificationStrategyWithIdError",
            "The request to the Notification service to retrieve a notification strategy failed.");

        /// <summary>
        /// Error thrown from within the service if the provided calibration rule name is invalid.
        /// </summary>
        public static readonly ErrorCode InvalidCalibrationRuleName = ErrorCode.Register(
            "AssetPerformanceManagementRuleEngine",
            "InvalidCalibrationRuleName",
            "Invalid calibration rule name: {0}",
            HttpStatusCode.BadRequest,
            -254060);
    }
}
