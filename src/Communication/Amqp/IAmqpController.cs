using System;
using System.Collections.Generic;
using NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.AppServices.Models;
using NationalInstruments.Skyline.SkylineMessageLibrary.AssetPerformanceManagementMessageObjects;
using NationalInstruments.Skyline.SkylineMessageLibrary.NotificationMessages;

namespace NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.Communication.Amqp
{
    /// <summary>
    /// Interface describing the interactions that AMQP will have with the calibration rule engine.
    /// </summary>
    internal interface IAmqpController : IDisposable
    {
        /// <summary>
        /// Occurs when the Calibration Rule Engine's timer lapses.
        /// </summary>
        event EventHandler TimerLapped;

        /// <summary>
        /// Occurs when the the global policy values for calibration have been updated.
        /// </summary>
        event EventHandler<CalibrationPolicyUpdatedEventArgs> CalibrationPolicyUpdated;

        /// <summary>
        /// Registers for notifications to be sent on a given timer interval.
        /// </summary>
        /// <param name="minutes">The minutes.</param>
        void RegisterForTimelyNotifications(double minutes);

        /// <summary>
        /// Retrieves the calibrated assets.
        /// </summary>
        /// <returns>The calibrated assets.</returns>
        IEnumerable<AssetModel> RetrieveCalibratedAssets();

        /// <summary>
        /// Creates or updates an alarm instance.
        /// </summary>
        /// <param name="alarm">The alarm.</param>
        void CreateOrUpdateAlarm(AlarmInstance alarm);

        /// <summary>
        /// Creates the notification strategies.
        /// </summary>
        /// <param name="notificationStrategies">The notification strategies.</param>
        IEnumerable<NotificationStrategy> CreateNotificationStrategies(IEnumerable<NotificationStrategy> notificationStrategies);

        /// <summary>
        /// Retrieves a notification strategy by identifier.
        /// </summary>
        /// <param name="notificationStrategyId">The notification strategy identifier.</param>
        NotificationStrategy RetrieveNotificationStrategyWithId(string notificationStrategyId);
    }
}
