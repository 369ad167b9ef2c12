/*
 * Creates one file-system-backed notification strategies provider when first asked and returns
 * that same instance on every later call; MEF exports the factory as a shared part.
 */
using NationalInstruments.Skyline.MessageBus.Interfaces;
using System.ComponentModel.Composition;

namespace NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.AppServices
{
    [Export(typeof(INotificationStrategyProviderFactory))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal class NotificationStrategyProviderFactory : INotificationStrategyProviderFactory
    {
        private INotificationStrategiesProvider _notificationStrategiesProvider;

        private readonly object _lock = new object();

        public INotificationStrategiesProvider GetOrCreateNotificationStrategyProvider(ITraceLogger traceLogger)
        {
            // Double-checked locking as in CalibrationRuleEngineFactory; the provider keeps the
            // trace logger from the first call, and later loggers are ignored.
            if (_notificationStrategiesProvider == null)
            {
                lock (_lock)
                {
                    if (_notificationStrategiesProvider == null)
                    {
                        _notificationStrategiesProvider = new FileSystemPredefinedNotificationStrategiesProvider(traceLogger);
                    }
                }
            }

            return _notificationStrategiesProvider;
        }
    }
}
