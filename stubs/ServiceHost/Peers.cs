// Stand-ins for the platform's peer services, each a plain class on the in-process bus: notifications,
// alarms, timer callbacks and calibrated assets.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using NationalInstruments.Skyline.Alarms.AlarmInstanceMessages;
using NationalInstruments.Skyline.MessageBus;
using NationalInstruments.Skyline.SkylineMessageLibrary.AssetPerformanceManagementMessageObjects;
using NationalInstruments.Skyline.SkylineMessageLibrary.AssetPerformanceManagementMessages;
using NationalInstruments.Skyline.SkylineMessageLibrary.NotificationMessages;
using NationalInstruments.Skyline.SkylineMessageLibrary.TimerMessages;
using NationalInstruments.Skyline.SkylineUtilities;
using Newtonsoft.Json;

namespace NationalInstruments.Skyline.ServiceHost
{
    /// <summary>
    /// Creates address groups, message templates and strategies with new ids and keeps them in
    /// notifications.json in the configuration directory, which it reads again when it starts.
    /// </summary>
    public sealed class NotificationService : IDisposable
    {
        private static readonly ErrorCode StrategyNotFound = ErrorCode.Register(
            "Notification", "StrategyNotFound", "No notification strategy has the id {0}.", HttpStatusCode.NotFound, -1);

        private readonly MessageService _messageService;
        private readonly MessageSubscriber _subscriber = new MessageSubscriber("Notification");
        private readonly string _file = Path.Combine(SkylinePathConstants.ConfigurationDirectory, "notifications.json");
        private readonly Kept _kept;

        public NotificationService(MessageService messageService)
        {
            _messageService = messageService;
            _kept = File.Exists(_file) ? (Kept)Serialization.Deserialize(File.ReadAllText(_file), typeof(Kept)) : new Kept();
            _subscriber.RegisterCallback(typeof(NotificationCreateAddressGroupRequest), CreateAddressGroup);
            _subscriber.RegisterCallback(typeof(NotificationCreateMessageTemplateRequest), CreateMessageTemplate);
            _subscriber.RegisterCallback(typeof(NotificationCreateNotificationStrategyRequest), CreateStrategy);
            _subscriber.RegisterCallback(typeof(NotificationGetNotificationStrategyRequest), GetStrategy);
        }

        private static string NewId() => Guid.NewGuid().ToString("N");

        private void Save() => File.WriteAllText(_file, Serialization.Serialize(_kept));

        private void CreateAddressGroup(GenericMessage message)
        {
            var addressGroup = message.To<NotificationCreateAddressGroupRequest>().AddressGroup;
            addressGroup.Id = NewId();
            _kept.AddressGroups[addressGroup.Id] = addressGroup;
            Save();
            _messageService.Reply(message, new NotificationCreateAddressGroupResponse { AddressGroup = addressGroup });
        }

        private void CreateMessageTemplate(GenericMessage message)
        {
            var messageTemplate = message.To<NotificationCreateMessageTemplateRequest>().MessageTemplate;
            messageTemplate.Id = NewId();
            _kept.MessageTemplates[messageTemplate.Id] = messageTemplate;
            Save();
            _messageService.Reply(message, new NotificationCreateMessageTemplateResponse { MessageTemplate = messageTemplate });
        }

        private void CreateStrategy(GenericMessage message)
        {
            var strategy = message.To<NotificationCreateNotificationStrategyRequest>().NotificationStrategy;
            strategy.Id = NewId();
            _kept.Strategies[strategy.Id] = strategy;
            Save();
            _messageService.Reply(message, new NotificationCreateNotificationStrategyResponse { NotificationStrategy = strategy });
        }

        private void GetStrategy(GenericMessage message)
        {
            var request = message.To<NotificationGetNotificationStrategyRequest>();
            if (!_kept.Strategies.TryGetValue(request.Id ?? string.Empty, out var strategy))
            {
                _messageService.ReplyWithError(message, new Error(StrategyNotFound, request.Id));
                return;
            }

            var configurations = strategy.NotificationConfigurations?.Select(configuration => new NotificationConfiguration
            {
                AddressGroupId = configuration.AddressGroupId,
                MessageTemplateId = configuration.MessageTemplateId,
                IsExpanded = configuration.IsExpanded,
                AddressGroup = request.Expand ? _kept.AddressGroups.GetValueOrDefault(configuration.AddressGroupId ?? string.Empty) : null,
                MessageTemplate = request.Expand ? _kept.MessageTemplates.GetValueOrDefault(configuration.MessageTemplateId ?? string.Empty) : null
            }).ToList();
            _messageService.Reply(message, new NotificationGetNotificationStrategyResponse
            {
                NotificationStrategy = new NotificationStrategy
                {
                    Id = strategy.Id,
                    DisplayName = strategy.DisplayName,
                    Description = strategy.Description,
                    Properties = strategy.Properties,
                    NotificationConfigurations = configurations
                }
            });
        }

        public void Dispose() => _subscriber.Dispose();

        private sealed class Kept
        {
            public Dictionary<string, AddressGroup> AddressGroups { get; set; } = new Dictionary<string, AddressGroup>();

            public Dictionary<string, MessageTemplate> MessageTemplates { get; set; } = new Dictionary<string, MessageTemplate>();

            public Dictionary<string, NotificationStrategy> Strategies { get; set; } = new Dictionary<string, NotificationStrategy>();
        }
    }

    /// <summary>
    /// Keeps the latest request per alarm id and prints a line for each.
    /// </summary>
    public sealed class AlarmService : IDisposable
    {
        private readonly MessageService _messageService;
        private readonly MessageSubscriber _subscriber = new MessageSubscriber("Alarms");
        private readonly ConcurrentDictionary<string, AlarmInstanceCreateOrUpdateRequest> _alarms =
            new ConcurrentDictionary<string, AlarmInstanceCreateOrUpdateRequest>();

        public AlarmService(MessageService messageService)
        {
            _messageService = messageService;
            _subscriber.RegisterCallback(typeof(AlarmInstanceCreateOrUpdateRequest), CreateOrUpdate);
        }

        public IList<AlarmInstanceCreateOrUpdateRequest> Alarms => _alarms.Values.OrderBy(alarm => alarm.AlarmId).ToList();

        private void CreateOrUpdate(GenericMessage message)
        {
            var request = message.To<AlarmInstanceCreateOrUpdateRequest>();
            _alarms[request.AlarmId] = request;
            Console.WriteLine($"alarm {request.AlarmId}: {request.Transition.TransitionType}, severity {request.Transition.SeverityLevel} {request.Transition.ShortText}, {request.Condition}");
            _messageService.Reply(message, new AlarmInstanceCreateOrUpdateResponse { AlarmId = request.AlarmId });
        }

        public void Dispose() => _subscriber.Dispose();
    }

    /// <summary>
    /// Sends the token back to the registering service every given number of minutes, until that
    /// service unregisters it.
    /// </summary>
    public sealed class TimerService : IDisposable
    {
        private readonly MessageService _messageService;
        private readonly MessageSubscriber _subscriber = new MessageSubscriber("Timer");
        private readonly ConcurrentDictionary<string, Timer> _timers = new ConcurrentDictionary<string, Timer>();

        public TimerService(MessageService messageService)
        {
            _messageService = messageService;
            _subscriber.RegisterCallback(typeof(TimerRegisterCallbackRoutedMessage), Register);
            _subscriber.RegisterCallback(typeof(TimerUnregisterCallbackRoutedMessage), Unregister);
        }

        public ICollection<string> Registrations => _timers.Keys.ToList();

        private void Register(GenericMessage message)
        {
            var request = message.To<TimerRegisterCallbackRoutedMessage>();
            var period = TimeSpan.FromMinutes(request.Minutes);
            var timer = new Timer(_ =>
            {
                var callback = GenericMessage.Create(new TimerCallbackResponseRoutedMessage(request.Token));
                callback.Destination = message.ReplyTo;
                _messageService.Publish(callback, false);
            }, null, period, period);
            _timers.AddOrUpdate(message.ReplyTo + "/" + request.Token, timer, (key, old) =>
            {
                old.Dispose();
                return timer;
            });
        }

        private void Unregister(GenericMessage message)
        {
            var token = message.To<TimerUnregisterCallbackRoutedMessage>().Token;
            if (_timers.TryRemove(message.ReplyTo + "/" + token, out var timer))
            {
                timer.Dispose();
            }
        }

        public void Dispose()
        {
            _subscriber.Dispose();
            _timers.Values.ToList().ForEach(timer => timer.Dispose());
        }
    }

    /// <summary>
    /// Answers asset queries from a JSON file of assets, read at each query, and keeps the
    /// calibration policy.
    /// </summary>
    public sealed class AssetService : IDisposable
    {
        private static readonly ErrorCode AssetsUnreadable = ErrorCode.Register(
            "AssetPerformanceManagement", "AssetsUnreadable", "The assets file cannot be read: {0}", HttpStatusCode.InternalServerError, -1);

        private readonly MessageService _messageService;
        private readonly string _assetsFile;
        private readonly MessageSubscriber _subscriber = new MessageSubscriber("AssetPerformanceManagement");
        private CalibrationPolicy _policy = new CalibrationPolicy { DaysForApproachingCalibrationDueDate = 30 };

        public AssetService(MessageService messageService, string assetsFile)
        {
            _messageService = messageService;
            _assetsFile = assetsFile;
            _subscriber.RegisterCallback(typeof(AssetPerformanceManagementQueryAssetsRequest), QueryAssets);
        }

        public void SetPolicy(CalibrationPolicy policy)
        {
            _policy = policy;
            _messageService.Broadcast(GenericMessage.Create(new AssetPerformanceManagementCalibrationPolicyUpdatedBroadcast { CalibrationPolicy = policy }));
        }

        private void QueryAssets(GenericMessage message)
        {
            var filter = message.To<AssetPerformanceManagementQueryAssetsRequest>().Filter?.SupportsExternalCalibrationQuery;
            List<AssetModel> assets;
            try
            {
                assets = _assetsFile == null
                    ? new List<AssetModel>()
                    : JsonConvert.DeserializeObject<List<AssetModel>>(File.ReadAllText(_assetsFile)) ?? new List<AssetModel>();
            }
            catch (Exception exception) when (exception is IOException || exception is JsonException)
            {
                _messageService.ReplyWithError(message, new Error(AssetsUnreadable, exception.Message));
                return;
            }

            assets = assets.Where(asset => filter == null || asset.SupportsExternalCalibration == filter.Value).ToList();
            assets.ForEach(SetCalibrationStatus);
            _messageService.Reply(message, new AssetPerformanceManagementQueryAssetsResponse { Assets = assets });
        }

        private void SetCalibrationStatus(AssetModel asset)
        {
            if (asset.ExternalCalibration == null)
            {
                return;
            }

            var daysLeft = (asset.ExternalCalibration.NextRecommendedDate.ToUniversalTime() - DateTime.UtcNow).TotalDays;
            asset.CalibrationStatus = daysLeft < 0 ? CalibrationStatus.PastRecommendedDueDate
                : daysLeft <= _policy.DaysForApproachingCalibrationDueDate ? CalibrationStatus.ApproachingRecommendedDueDate
                : CalibrationStatus.Ok;
        }

        public void Dispose() => _subscriber.Dispose();
    }
}
