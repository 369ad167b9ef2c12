using System.Collections.Generic;
using NationalInstruments.Skyline.SkylineMessageLibrary.NotificationMessages;

namespace NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.AppServices
{
    /// <summary>
    /// Facade abstracting the Notification related messages sent to the alarm engine.
    /// </summary>
    internal interface INotificationFacade
    {
        /// <summary>
        /// Creates the default notification strategies.
        /// </summary>
        /// <returns>The created notification strategies.</returns>
        IEnumerable<NotificationStrategy> CreateDefaultNotificationStrategies();

        /// <summary>
        /// Gets a predefined notification strategy by identifier.
        /// </summary>
        /// <param name="notificationStrategyId">The notification strategy identifier.</param>
        NotificationStrategy GetNotificationStrategyById(string notificationStrategyId);
    }
}
