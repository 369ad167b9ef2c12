/*
 * Wraps an AMQP service communicator to talk to the timer, asset-management, alarm and
 * notification services over the message bus. Incoming timer callbacks, calibration-policy
 * broadcasts and alarm create-or-update responses are bound by message type to private handlers in
 * the constructor, which turn them into the TimerLapped and CalibrationPolicyUpdated events or
 * into trace log entries. Timer subscriptions and alarm requests are published without reading a
 * reply. The asset and notification calls pass a timeout, and a null or error response is logged
 * and turned into an empty or null result. _isRegisteredToTimer tracks the timer subscription so
 * that re-registering replaces it, and Dispose unsubscribes and drops the communicator.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using NationalInstruments.Skyline.Alarms.AlarmInstanceMessages;
using NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.AppServices.Models;
using NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.Errors;
using NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.Infrastructure;
using NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.Infrastructure.Model;
using NationalInstruments.Skyline.MessageBus;
using NationalInstruments.Skyline.MessageBus.Interfaces;
using NationalInstruments.Skyline.SkylineMessageLibrary.AssetPerformanceManagementMessageObjects;
using NationalInstruments.Skyline.SkylineMessageLibrary.AssetPerformanceManagementMessages;
using NationalInstruments.Skyline.SkylineMessageLibrary.NotificationMessages;
using NationalInstruments.Skyline.SkylineMessageLibrary.TimerMessages;

namespace NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.Communication.Amqp
{
    /// <summary>
    /// Provides a way for sync calls to asynchronously take place on the bus layer.
    /// </summary>
    internal class AmqpController : IAmqpController
    {
        /// <summary>
        /// Raised only for timer callbacks whose token equals TimerLappedToken; handlers receive
        /// EventArgs.Empty.
        /// </summary>
        public event EventHandler TimerLapped;
        public event EventHandler<CalibrationPolicyUpdatedEventArgs> CalibrationPolicyUpdated;

        /// <summary>
        /// Sent with both the timer subscription and the unsubscription, and compared in
        /// HandleTimerLapped to pick out this controller's callbacks among the routed timer
        /// messages it receives.
        /// </summary>
        public const string TimerLappedToken = "AssetPerformanceManagementRuleEngine.TimerLapped";

        /// <summary>
        /// Timeout handed to PublishRequest for the calibrated-asset query; the notification
        /// requests use NotificationRequestTimeout instead.
        /// </summary>
        private const int QueryAssetsTimeout = 30000;
        private const int NotificationRequestTimeout = 10000;
        /// <summary>
        /// Key under which the alarm transition's Properties carry the next recommended calibration
        /// date.
        /// </summary>
        private const string AlarmTransitionValueKey = "value";

        /// <summary>
        /// Not readonly because Dispose sets it to null; after disposal any method that calls
        /// through it throws.
        /// </summary>
        private IAmqpServiceCommunicator _amqpServiceCommunicator;
        private readonly ITraceLogger _traceLogger;
        /// <summary>
        /// Created once in the constructor; its IsEnabled flag gates all alarm trace logging in
        /// this class.
        /// </summary>
        private readonly TracePoint _alarmInstanceTracePoint;
        /// <summary>
        /// True after a timer subscription is published and false once an unsubscription is sent;
        /// it lets RegisterForTimelyNotifications replace an earlier subscription.
        /// </summary>
        private bool _isRegisteredToTimer;
        /// <summary>
        /// Makes Dispose run its cleanup only once.
        /// </summary>
        private bool _disposed;

        /// <summary>
        /// Constructs a new instance of the <see cref="AmqpController"/>.
        /// </summary>
        public AmqpController(IAmqpServiceCommunicator amqpServiceCommunicator, ITraceLogger traceLogger)
        {
            _amqpServiceCommunicator = amqpServiceCommunicator;
            _traceLogger = traceLogger;
            _alarmInstanceTracePoint = _traceLogger.MakeTracePoint("AlarmInstanceCreateOrUpdateResponse");
            // Callbacks are registered as the last construction step, after the logger and trace
            // point they use have been assigned.
            RegisterCallbacks();
        }

        private void RegisterCallbacks()
        {
            // Binds one handler per message type through the communicator's instance-callback
            // registration.
            _amqpServiceCommunicator.RegisterInstanceCallbackForMessage(typeof(TimerCallbackResponseRoutedMessage), HandleTimerLapped);
            _amqpServiceCommunicator.RegisterInstanceCallbackForMessage(typeof(AssetPerformanceManagementCalibrationPolicyUpdatedBroadcast), HandleCalibrationPolicyUpdated);
            _amqpServiceCommunicator.RegisterInstanceCallbackForMessage(typeof(AlarmInstanceCreateOrUpdateResponse), HandleAlarmInstanceCreateOrUpdateResponse);
        }

        private void HandleTimerLapped(GenericMessage message)
        {
            var broadcastMessage = message.ToTimerCallbackResponseRoutedMessage();
            // Other tokens are ignored, so timer callbacks meant for other registrations raise
            // nothing.
            if (broadcastMessage.Token == TimerLappedToken)
            {
                OnTimerLapped();
            }
        }

        private void OnTimerLapped()
        {
            // The null-conditional call means nothing happens when no handler is subscribed.
            TimerLapped?.Invoke(this, EventArgs.Empty);
        }

        private void HandleCalibrationPolicyUpdated(GenericMessage message)
        {
            // Unpacks the broadcast and passes only its CalibrationPolicy to subscribers of
            // CalibrationPolicyUpdated.
            var calibrationUpdateArgs = new CalibrationPolicyUpdatedEventArgs(message
                                                                              .ToAssetPerformanceManagementCalibrationPolicyUpdatedBroadcast()
                                                                              .CalibrationPolicy);
            CalibrationPolicyUpdated?.Invoke(this, calibrationUpdateArgs);
        }

        private void HandleAlarmInstanceCreateOrUpdateResponse(GenericMessage response)
        {
            // The response is decoded only when the trace point is enabled; otherwise it is
            // dropped without inspection, and successful responses are never logged.
            if (_alarmInstanceTracePoint.IsEnabled)
            {
                var alarmResponse = response.ToAlarmInstanceCreateOrUpdateResponse();
                if (alarmResponse.HasError)
                {
                    var errorCode = alarmResponse.Error.Code;
                    // Joins the error code's category, name and message with dots using invariant
                    // culture; for example, category A, name B and message C give "A.B.C".
                    _traceLogger.Log(_alarmInstanceTracePoint, String.Format(CultureInfo.InvariantCulture, "{0}.{1}.{2}", errorCode.Category, errorCode.Name, errorCode.Message));
                }
            }
        }

        /// <summary>
        ///  Registers its interest in timely notification for a given delay
        /// </summary>
        public void RegisterForTimelyNotifications(double minutes)
        {
            // Zero or negative delays are rejected before any message is sent, so an invalid call
            // leaves an existing subscription in place.
            if (minutes <= 0)
            {
                throw new ArgumentOutOfRangeException(nameof(minutes));
            }
            // A second call, say with 5 and then 10 minutes, first publishes an unsubscription for
            // TimerLappedToken and then subscribes again with 10, so the earlier subscription is
            // withdrawn before the new one is sent.
            if (_isRegisteredToTimer)
            {
                UnregisterFromTimerNotifications();
            }
            SendTimerNotificationSubscription(minutes, TimerLappedToken);
        }

        private void SendTimerNotificationSubscription(double minutes, string token)
        {
            // Asks the timer service for an ExpirationLapsed callback after the given minutes,
            // tagged with the token that HandleTimerLapped checks.
            var subscriptionMessage = new TimerRegisterCallbackRoutedMessage(TimerCallbackType.ExpirationLapsed, minutes, token);
            _amqpServiceCommunicator.PublishRouted(subscriptionMessage);
            // Set after publishing, so a publish that throws leaves the flag unchanged.
            _isRegisteredToTimer = true;
        }

        public IEnumerable<AssetModel> RetrieveCalibratedAssets()
        {
            try
            {
                var request = CreateQueryCalibratedAssetsRequest();
                var response = _amqpServiceCommunicator.PublishRequest(request, QueryAssetsTimeout);

                // A missing or failed response is logged as HandleCallbackForQueryAssetsError and
                // yields an empty sequence rather than an exception, so callers cannot tell it
                // apart from having no matching assets.
                if (response == null || response.HasError)
                {
                    var error = new Error(AssetPerformanceManagementRuleEngineServiceErrorCodes.HandleCallbackForQueryAssetsError);
                    _traceLogger.Error(error);
                    return Enumerable.Empty<AssetModel>();
                }
                var assetsResponse = response.ToAssetPerformanceManagementQueryAssetsResponse();
                return assetsResponse.Assets;
            }
            catch (Exception exception)
            {
                // Exceptions from building, publishing or converting the request are logged and
                // rethrown with their original stack trace; AssetPerformanceManagementFacade then
                // wraps them.
                LoggerHelper.LogExceptionWithMessage(_traceLogger, exception, "Error while querying for assets");
                throw;
            }
        }

        private AssetPerformanceManagementQueryAssetsRequest CreateQueryCalibratedAssetsRequest()
        {
            // The request asks only for assets whose SupportsExternalCalibration equals true;
            // whether ExternalCalibration itself is set is checked afterwards by
            // AssetPerformanceManagementFacade.
            var queryFilter = new QueryAssetsFilter
            {
                SupportsExternalCalibrationQuery = new BoolQueryEntry()
                {
                    Key = "SupportsExternalCalibration",
                    Value = true,
                    Operation = QueryOperator.Equal
                }
            };
            return new AssetPerformanceManagementQueryAssetsRequest(filter: queryFilter);
        }

        public void CreateOrUpdateAlarm(AlarmInstance alarm)
        {
            try
            {
                // The transition is built before the request, so any exception from reading the
                // alarm properties is raised before anything is published.
                var alarmTransition = CreateAlarmTransition(alarm);

                var request = new AlarmInstanceCreateOrUpdateRequest(
                    alarmTransition, 
                    alarm.AlarmIdentifier, 
                    "AssetPerformanceManagementRuleEngine", alarm.NotificationStrategyIds,
                    alarm.Channel, 
                    alarm.ResourceType, 
                    alarm.Condition, 
                    alarm.InstanceDisplayName,
                    alarm.InstanceDescription, 
                    alarm.Properties, 
                    alarm.Keywords);

                // Published without a timeout, and the return value is not read;
                // AlarmInstanceCreateOrUpdateResponse messages go to the callback bound in
                // RegisterCallbacks, which only traces errors.
                _amqpServiceCommunicator.PublishRequest(request);
                if (_alarmInstanceTracePoint.IsEnabled)
                {
                    // Traced after the publish, so a publish that throws is logged by the catch
                    // below instead.
                    _traceLogger.Log(_alarmInstanceTracePoint, $"CreateOrUpdateAlarm transition={alarmTransition.TransitionType} severity={alarm.Severity} channel={alarm.Channel}");
                }
            }
            catch (Exception exception)
            {
                // Logged here and rethrown unchanged; AlarmFacade catches it and wraps it in an
                // OperationException.
                LoggerHelper.LogExceptionWithMessage(_traceLogger, exception, "Error while creating/updating alarm instances.");
                throw;
            }
        }

        /// <summary>
        /// Stamps the transition with the current UTC time and copies three values from
        /// alarm.Properties, which must contain nextRecommendedExternalCalibrationDate, minionId
        /// and assetName; the severity and its name come from the alarm.
        /// </summary>
        private AlarmTransition CreateAlarmTransition(AlarmInstance alarm)
        {
            return new AlarmTransition
            {
                OccurredAt = DateTime.UtcNow,
                TransitionType = ConvertToTransitionType(alarm.AlarmState),
                ShortText = alarm.SeverityLevelName,
                SeverityLevel = alarm.Severity,
                Properties = new Dictionary<string, string>
                    {
                        { AlarmTransitionValueKey, GetNextRecommendedCalibrationDate(alarm) },
                        { "minionId", alarm.Properties["minionId"] },
                        { "assetName", alarm.Properties["assetName"] }
                    }
            };
        }

        private AlarmTransitionType ConvertToTransitionType(AlarmInstanceState alarmState)
        {
            // Only AlarmInstanceState.Updated maps to an Updated transition; every other state
            // becomes StateChanged.
            return alarmState == AlarmInstanceState.Updated ? AlarmTransitionType.Updated : AlarmTransitionType.StateChanged;
        }

        private string GetNextRecommendedCalibrationDate(AlarmInstance alarm)
        {
            return alarm.Properties["nextRecommendedExternalCalibrationDate"];
        }

        public IEnumerable<NotificationStrategy> CreateNotificationStrategies(IEnumerable<NotificationStrategy> notificationStrategies)
        {
            // Collects only the strategies the notification service created. With three inputs and
            // one failed creation, two are returned, so the result cannot be matched to the input
            // by position.
            var notificationStrategyResponses = new List<NotificationStrategy>();
            foreach (var notificationStrategy in notificationStrategies)
            {
                // For each strategy the steps run in order: create the address groups and message
                // templates of its configurations, rebuild the configurations to reference them by
                // id, then create the strategy itself.
                var updatedNotificationConfigurations = CreateAndUpdateNotificationConfigurationProperties(
                                                                  notificationStrategy.NotificationConfigurations);
                var strategyWithUpdatedNotificationConfiguration = UpdateNotificationConfigurationsOnStrategy(
                                                                          notificationStrategy, updatedNotificationConfigurations);
                var notificationStrategyResponse = CreateNotificationStrategy(strategyWithUpdatedNotificationConfiguration);
                if (notificationStrategyResponse != null)
                {
                    notificationStrategyResponses.Add(notificationStrategyResponse);
                }
            }
            return notificationStrategyResponses;
        }

        private IEnumerable<NotificationConfiguration> CreateAndUpdateNotificationConfigurationProperties(
            IEnumerable<NotificationConfiguration> notificationConfigurations)
        {
            List<NotificationConfiguration> updatedNotificationConfigurations = new List<NotificationConfiguration>();
            foreach (var notificationConfiguration in notificationConfigurations)
            {
                // Both creations are attempted for every configuration even if the first fails; a
                // failure gives null, and the configuration is still kept.
                var addressGroupResponse = CreateAddressGroup(notificationConfiguration.AddressGroup);
                var messageTemplateResponse = CreateMessageTemplate(notificationConfiguration.MessageTemplate);
                var notificationConfigurationWithUpdatedProperties = UpdateAddressGroupAndMessageTemplateOnNotificationConfiguration(
                                                                        notificationConfiguration, addressGroupResponse,
                                                                        messageTemplateResponse);
                updatedNotificationConfigurations.Add(notificationConfigurationWithUpdatedProperties);
            }
            return updatedNotificationConfigurations;
        }

        private AddressGroup CreateAddressGroup(AddressGroup addressGroup)
        {
            // A null group is logged with its own error code and skipped without a request.
            if (addressGroup == null)
            {
                LoggerHelper.LogErrorCode(_traceLogger, AssetPerformanceManagementRuleEngineServiceErrorCodes.CreateAddressGroupIsNullRequestError);
                return null;
            }

            NotificationCreateAddressGroupRequest request = new NotificationCreateAddressGroupRequest(addressGroup);
            var response = _amqpServiceCommunicator.PublishRequest(request, NotificationRequestTimeout);
            // A null or failed response returns null, which later leaves AddressGroupId null on
            // the rebuilt configuration.
            if (response == null || response.HasError)
            {
                LoggerHelper.LogErrorCode(_traceLogger, AssetPerformanceManagementRuleEngineServiceErrorCodes.CreateAddressGroupRequestError);
                return null;
            }

            var addressGroupResponse = response.ToNotificationCreateAddressGroupResponse();
            return addressGroupResponse.AddressGroup;
        }

        private MessageTemplate CreateMessageTemplate(MessageTemplate messageTemplate)
        {
            // Same null handling as CreateAddressGroup, with the message-template error codes.
            if (messageTemplate == null)
            {
                LoggerHelper.LogErrorCode(_traceLogger, AssetPerformanceManagementRuleEngineServiceErrorCodes.CreateMessageTemplateIsNullRequestError);
                return null;
            }

            NotificationCreateMessageTemplateRequest request = new NotificationCreateMessageTemplateRequest(messageTemplate);
            var response = _amqpServiceCommunicator.PublishRequest(request, NotificationRequestTimeout);
            if (response == null || response.HasError)
            {
                LoggerHelper.LogErrorCode(_traceLogger, AssetPerformanceManagementRuleEngineServiceErrorCodes.CreateMessageTemplateRequestError);
                return null;
            }

            var messageTemplateResponse = response.ToNotificationCreateMessageTemplateResponse();
            return messageTemplateResponse.MessageTemplate;
        }

        private NotificationConfiguration UpdateAddressGroupAndMessageTemplateOnNotificationConfiguration(
                NotificationConfiguration notificationConfiguration, AddressGroup addressGroup,
                MessageTemplate messageTemplate)
        {
            // Builds a new configuration instead of changing the input. It keeps IsExpanded, takes
            // the ids of the created objects (null when creation failed), and clears the embedded
            // AddressGroup and MessageTemplate.
            return new NotificationConfiguration
            {
                AddressGroupId = addressGroup?.Id,
                MessageTemplateId = messageTemplate?.Id,
                IsExpanded = notificationConfiguration.IsExpanded,
                AddressGroup = null,
                MessageTemplate = null
            };
        }

        private NotificationStrategy UpdateNotificationConfigurationsOnStrategy(NotificationStrategy notificationStrategy,
                                                                                                     IEnumerable<NotificationConfiguration> notificationConfigurations)
        {
            // Copies Id, DisplayName, Description and the same Properties reference from the
            // input, and copies the rebuilt configurations into a new list.
            return new NotificationStrategy()
            {
                Id = notificationStrategy.Id,
                DisplayName = notificationStrategy.DisplayName,
                Description = notificationStrategy.Description,
                Properties = notificationStrategy.Properties,
                NotificationConfigurations = notificationConfigurations.ToList()
            };
        }

        private NotificationStrategy CreateNotificationStrategy(NotificationStrategy notificationStrategy)
        {
            NotificationCreateNotificationStrategyRequest request = new NotificationCreateNotificationStrategyRequest(notificationStrategy);
            var genericResponse = _amqpServiceCommunicator.PublishRequest(request, NotificationRequestTimeout);
            // A null or failed response is logged and returns null, which
            // CreateNotificationStrategies drops from its result.
            if (genericResponse == null || genericResponse.HasError)
            {
                LoggerHelper.LogErrorCode(_traceLogger, AssetPerformanceManagementRuleEngineServiceErrorCodes.CreateNotificationStrategyRequestError);
                return null;
            }

            var notificationResponse = genericResponse.ToNotificationCreateNotificationStrategyResponse();
            return notificationResponse.NotificationStrategy;
        }

        public NotificationStrategy RetrieveNotificationStrategyWithId(string notificationStrategyId)
        {
            // A null or empty id is logged and returns null without sending a request.
            if (string.IsNullOrEmpty(notificationStrategyId))
            {
                LoggerHelper.LogErrorCode(_traceLogger, AssetPerformanceManagementRuleEngineServiceErrorCodes.RequestNotificationStrategyWithEmptyIdError);
                return null;
            }

            var request = new NotificationGetNotificationStrategyRequest(notificationStrategyId, false);
            var genericResponse = _amqpServiceCommunicator.PublishRequest(request, NotificationRequestTimeout);
            // Null or failed responses also return null, so callers get null for an empty id and
            // for a failed request alike.
            if (genericResponse == null || genericResponse.HasError)
            {
                LoggerHelper.LogErrorCode(_traceLogger, AssetPerformanceManagementRuleEngineServiceErrorCodes.RequestNotificationStrategyWithIdError);
                return null;
            }

            var response = genericResponse.ToNotificationGetNotificationStrategyResponse();
            return response.NotificationStrategy;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Repeated Dispose calls return here, so the unsubscription is sent at most once.
            if (_disposed)
            {
                return;
            }
            if (disposing)
            {
                // Unsubscribes from the timer while the communicator is still set, then releases
                // the reference; the order matters because UnregisterFromTimerNotifications
                // publishes through it.
                UnregisterCallbacks();
                _amqpServiceCommunicator = null;
            }
            _disposed = true;
        }

        private void UnregisterCallbacks()
        {
            UnregisterFromTimerNotifications();
        }

        private void UnregisterFromTimerNotifications()
        {
            // Cleared before publishing, so the flag is false even if the publish throws.
            _isRegisteredToTimer = false;
            var unSubscriptionMessage = new TimerUnregisterCallbackRoutedMessage(TimerLappedToken);
            _amqpServiceCommunicator.PublishRouted(unSubscriptionMessage);
        }
    }
}
