using System.Collections.Generic;
using NationalInstruments.Skyline.SkylineMessageLibrary.NotificationMessages;

namespace NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.AppServices
{
    /// <summary>
    /// Provides the notification strategies being used by the calibration rule engine.
    /// </summary>
    internal interface INotificationStrategiesProvider
    {
        /// <summary>
        /// Gets the predefined notification strategies.
        /// </summary>
        /// <returns>The predefined notification strategies.</returns>
        IEnumerable<NotificationStrategy> GetPredefinedNotificationStrategies();
    }
}
