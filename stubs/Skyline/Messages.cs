// Stand-in for the platform's message library, written from what the service calls: the messages
// that it exchanges with the configuration, timer, asset, notification and alarm services.
using System;
using System.Collections.Generic;
using NationalInstruments.Skyline.MessageBus;
using NationalInstruments.Skyline.SkylineMessageLibrary.AssetPerformanceManagementMessageObjects;
using NationalInstruments.Skyline.SkylineMessageLibrary.NotificationMessages;

namespace NationalInstruments.Skyline.SkylineMessageLibrary.ConfigurationMessages
{
    public class SectionKeyValues
    {
        public string Name { get; set; }

        public Dictionary<string, string> KeyValues { get; set; }
    }
}

namespace NationalInstruments.Skyline.SkylineMessageLibrary.TimerMessages
{
    public enum TimerCallbackType
    {
        ExpirationLapsed
    }

    public class TimerRegisterCallbackRoutedMessage
    {
        public TimerRegisterCallbackRoutedMessage(TimerCallbackType callbackType, double minutes, string token)
        {
            CallbackType = callbackType;
            Minutes = minutes;
            Token = token;
        }

        public TimerCallbackType CallbackType { get; }

        public double Minutes { get; }

        public string Token { get; }
    }

    public class TimerUnregisterCallbackRoutedMessage
    {
        public TimerUnregisterCallbackRoutedMessage(string token)
        {
            Token = token;
        }

        public string Token { get; }
    }

    public class TimerCallbackResponseRoutedMessage
    {
        public TimerCallbackResponseRoutedMessage(string token)
        {
            Token = token;
        }

        public string Token { get; }
    }

    public static class TimerMessageExtensions
    {
        public static TimerCallbackResponseRoutedMessage ToTimerCallbackResponseRoutedMessage(this GenericMessage message) =>
            message.To<TimerCallbackResponseRoutedMessage>();
    }
}

namespace NationalInstruments.Skyline.SkylineMessageLibrary.AssetPerformanceManagementMessageObjects
{
    public enum CalibrationStatus
    {
        Ok,
        ApproachingRecommendedDueDate,
        PastRecommendedDueDate
    }

    public class ExternalCalibrationModel
    {
        public DateTime NextRecommendedDate { get; set; }
    }

    public class AssetLocationModel
    {
        public string SystemName { get; set; }

        public string MinionId { get; set; }
    }

    public class AssetModel
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public bool SupportsExternalCalibration { get; set; }

        public ExternalCalibrationModel ExternalCalibration { get; set; }

        public AssetLocationModel Location { get; set; }

        public Dictionary<string, string> Properties { get; set; }

        public List<string> Keywords { get; set; }

        public CalibrationStatus CalibrationStatus { get; set; }
    }

    public class CalibrationPolicy
    {
        public int DaysForApproachingCalibrationDueDate { get; set; }
    }

    public enum QueryOperator
    {
        Equal
    }

    public class BoolQueryEntry
    {
        public string Key { get; set; }

        public bool Value { get; set; }

        public QueryOperator Operation { get; set; }
    }

    public class QueryAssetsFilter
    {
        public BoolQueryEntry SupportsExternalCalibrationQuery { get; set; }
    }
}

namespace NationalInstruments.Skyline.SkylineMessageLibrary.AssetPerformanceManagementMessages
{
    public class AssetPerformanceManagementQueryAssetsRequest
    {
        public AssetPerformanceManagementQueryAssetsRequest(QueryAssetsFilter filter)
        {
            Filter = filter;
        }

        public QueryAssetsFilter Filter { get; }
    }

    public class AssetPerformanceManagementQueryAssetsResponse
    {
        public List<AssetModel> Assets { get; set; }
    }

    public class AssetPerformanceManagementCalibrationPolicyUpdatedBroadcast
    {
        public CalibrationPolicy CalibrationPolicy { get; set; }
    }

    public static class AssetPerformanceManagementMessageExtensions
    {
        public static AssetPerformanceManagementQueryAssetsResponse ToAssetPerformanceManagementQueryAssetsResponse(this GenericMessage message) =>
            message.To<AssetPerformanceManagementQueryAssetsResponse>();

        public static AssetPerformanceManagementCalibrationPolicyUpdatedBroadcast ToAssetPerformanceManagementCalibrationPolicyUpdatedBroadcast(this GenericMessage message) =>
            message.To<AssetPerformanceManagementCalibrationPolicyUpdatedBroadcast>();
    }
}

namespace NationalInstruments.Skyline.SkylineMessageLibrary.NotificationMessages
{
    public class AddressGroup
    {
        public string Id { get; set; }

        public string DisplayName { get; set; }

        public Dictionary<string, List<string>> Fields { get; set; }
    }

    public class MessageTemplate
    {
        public string Id { get; set; }

        public string DisplayName { get; set; }

        public Dictionary<string, string> Fields { get; set; }
    }

    public class NotificationConfiguration
    {
        public string AddressGroupId { get; set; }

        public string MessageTemplateId { get; set; }

        public bool IsExpanded { get; set; }

        public AddressGroup AddressGroup { get; set; }

        public MessageTemplate MessageTemplate { get; set; }
    }

    public class NotificationStrategy
    {
        public string Id { get; set; }

        public string DisplayName { get; set; }

        public string Description { get; set; }

        public Dictionary<string, string> Properties { get; set; }

        public List<NotificationConfiguration> NotificationConfigurations { get; set; }
    }

    public class NotificationCreateAddressGroupRequest
    {
        public NotificationCreateAddressGroupRequest(AddressGroup addressGroup)
        {
            AddressGroup = addressGroup;
        }

        public AddressGroup AddressGroup { get; }
    }

    public class NotificationCreateAddressGroupResponse
    {
        public AddressGroup AddressGroup { get; set; }
    }

    public class NotificationCreateMessageTemplateRequest
    {
        public NotificationCreateMessageTemplateRequest(MessageTemplate messageTemplate)
        {
            MessageTemplate = messageTemplate;
        }

        public MessageTemplate MessageTemplate { get; }
    }

    public class NotificationCreateMessageTemplateResponse
    {
        public MessageTemplate MessageTemplate { get; set; }
    }

    public class NotificationCreateNotificationStrategyRequest
    {
        public NotificationCreateNotificationStrategyRequest(NotificationStrategy notificationStrategy)
        {
            NotificationStrategy = notificationStrategy;
        }

        public NotificationStrategy NotificationStrategy { get; }
    }

    public class NotificationCreateNotificationStrategyResponse
    {
        public NotificationStrategy NotificationStrategy { get; set; }
    }

    public class NotificationGetNotificationStrategyRequest
    {
        /// <param name="id">The strategy's id.</param>
        /// <param name="expand">Whether its configurations carry their address group and template.</param>
        public NotificationGetNotificationStrategyRequest(string id, bool expand)
        {
            Id = id;
            Expand = expand;
        }

        public string Id { get; }

        public bool Expand { get; }
    }

    public class NotificationGetNotificationStrategyResponse
    {
        public NotificationStrategy NotificationStrategy { get; set; }
    }

    public static class NotificationMessageExtensions
    {
        public static NotificationCreateAddressGroupResponse ToNotificationCreateAddressGroupResponse(this GenericMessage message) =>
            message.To<NotificationCreateAddressGroupResponse>();

        public static NotificationCreateMessageTemplateResponse ToNotificationCreateMessageTemplateResponse(this GenericMessage message) =>
            message.To<NotificationCreateMessageTemplateResponse>();

        public static NotificationCreateNotificationStrategyResponse ToNotificationCreateNotificationStrategyResponse(this GenericMessage message) =>
            message.To<NotificationCreateNotificationStrategyResponse>();

        public static NotificationGetNotificationStrategyResponse ToNotificationGetNotificationStrategyResponse(this GenericMessage message) =>
            message.To<NotificationGetNotificationStrategyResponse>();
    }
}

namespace NationalInstruments.Skyline.Alarms.AlarmInstanceMessages
{
    public enum AlarmTransitionType
    {
        Updated,
        StateChanged
    }

    public class AlarmTransition
    {
        public DateTime OccurredAt { get; set; }

        public AlarmTransitionType TransitionType { get; set; }

        public string ShortText { get; set; }

        public int SeverityLevel { get; set; }

        public Dictionary<string, string> Properties { get; set; }
    }

    public class AlarmInstanceCreateOrUpdateRequest
    {
        public AlarmInstanceCreateOrUpdateRequest(AlarmTransition transition, string alarmId, string createdBy, List<string> notificationStrategyIds,
            string channel, string resourceType, string condition, string displayName, string description,
            Dictionary<string, string> properties, List<string> keywords)
        {
            Transition = transition;
            AlarmId = alarmId;
            CreatedBy = createdBy;
            NotificationStrategyIds = notificationStrategyIds;
            Channel = channel;
            ResourceType = resourceType;
            Condition = condition;
            DisplayName = displayName;
            Description = description;
            Properties = properties;
            Keywords = keywords;
        }

        public AlarmTransition Transition { get; }

        public string AlarmId { get; }

        public string CreatedBy { get; }

        public List<string> NotificationStrategyIds { get; }

        public string Channel { get; }

        public string ResourceType { get; }

        public string Condition { get; }

        public string DisplayName { get; }

        public string Description { get; }

        public Dictionary<string, string> Properties { get; }

        public List<string> Keywords { get; }
    }

    public class AlarmInstanceCreateOrUpdateResponse
    {
        public string AlarmId { get; set; }

        [Newtonsoft.Json.JsonIgnore]
        public Error Error { get; set; }

        [Newtonsoft.Json.JsonIgnore]
        public bool HasError => Error != null;
    }

    public static class AlarmInstanceMessageExtensions
    {
        /// <summary>
        /// The reply's error, when it has one, is the response's error.
        /// </summary>
        public static AlarmInstanceCreateOrUpdateResponse ToAlarmInstanceCreateOrUpdateResponse(this GenericMessage message)
        {
            var response = message.To<AlarmInstanceCreateOrUpdateResponse>() ?? new AlarmInstanceCreateOrUpdateResponse();
            response.Error = message.Error;
            return response;
        }
    }
}
