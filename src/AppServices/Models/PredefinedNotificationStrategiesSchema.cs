using NationalInstruments.Skyline.SkylineMessageLibrary.NotificationMessages;

namespace NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.AppServices.Models
{
    /// <summary>
    /// Carries one notification strategy. The static member below gives an empty placeholder with
    /// empty strings and empty collections in place of nulls.
    /// </summary>
    internal class PredefinedNotificationStrategiesSchema
    {
        public NotificationStrategy NotificationStrategy { get; set; }

        /// <summary>
        /// This is an expression-bodied getter, so every access builds a new instance, and changing
        /// one result never affects another.
        /// </summary>
        public static PredefinedNotificationStrategiesSchema NullPredefinedNotificationStrategiesSchema =>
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
