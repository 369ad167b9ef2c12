using NationalInstruments.Skyline.MessageBus.Interfaces;

namespace NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.AppServices
{
    /// <summary>
    /// Factory class used to instantiate concrete implementations of
    /// <see cref="INotificationStrategiesProvider"/> class.
    /// </summary>
    internal interface INotificationStrategyProviderFactory
    {
        /// <summary>
        /// Gets or creates the notification strategy provider.
        /// </summary>
        /// <param name="traceLogger">The trace logger.</param>
        /// <returns>An instance of the <see cref="INotificationStrategiesProvider"/>.</returns>
        INotificationStrategiesProvider GetOrCreateNotificationStrategyProvider(ITraceLogger traceLogger);
    }
}
