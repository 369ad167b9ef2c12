/*
 * Carries one notification strategy per schema object, and keeps one prebuilt instance whose
 * strategy has no properties and no notification configurations.
 */
using NationalInstruments.Skyline.SkylineMessageLibrary.NotificationMessages;

namespace NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.AppServices.Models
{
    /// <summary>
    /// The shared static instance is built once, when the type is first used, so any change made to
    /// its strategy is seen by every caller that reads it.
    /// </summary>
    internal class PredefinedNotificationStrategiesSchema
    {
        /// <summary>
        /// Stays null on a new instance until a caller assigns it.
        /// </summary>
        public NotificationStrategy NotificationStrategy { get; set; }

        /// <summary>
        /// One shared instance, so that a parsed schema can be compared with it by reference.
        /// </summary>
        public static PredefinedNotificationStrategiesSchema NullPredefinedNotificationStrategiesSchema { get; } =
            new PredefinedNotificationStrategiesSchema()
            {
                NotificationStrategy = new NotificationStrategy
                {
                    Id = string.Empty,
                    DisplayName = string.Empty,
                    Description = string.Empty,
                    Properties = new System.Collections.Generic.Dictionary<string, string>(),
                    NotificationConfigurations = new System.Collections.Generic.List<NotificationConfiguration>()
                }
            };
    }
}
