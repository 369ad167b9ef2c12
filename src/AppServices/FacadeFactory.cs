/*
 * Lazily builds and caches one instance each of the rule facade, timer handler, alarm facade,
 * asset performance management facade and handler, and notification facade, then hands the same
 * object back on every later call. Each GetOrCreate method checks its field, then takes the shared
 * lock and checks again before constructing, so concurrent callers build it once. Arguments passed
 * after the first successful creation are ignored, so each object keeps the controller, engine,
 * settings and logger from its first caller. The rule facade is built on top of the notification
 * facade, and disposal releases only the timer handler and the asset performance management
 * handler.
 */
using System;
using System.ComponentModel.Composition;
using NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.Communication.Amqp;
using NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.Core;
using NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.Infrastructure;
using NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.Infrastructure.Mappers;
using NationalInstruments.Skyline.MessageBus.Interfaces;
using NationalInstruments.Skyline.Shared.Service;

namespace NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.AppServices
{
    /// <summary>
    /// Exported to the composition container as a shared part, so all importers of IFacadeFactory
    /// receive the same factory and therefore the same cached facades.
    /// </summary>
    [Export(typeof(IFacadeFactory))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal class FacadeFactory : IFacadeFactory, IDisposable
    {
        /// <summary>
        /// Collaborators supplied by the constructor and passed into the objects the factory
        /// builds; they are never replaced after construction.
        /// </summary>
        private readonly IDataStoreFactory _dataStoreFactory;
        private readonly IMappingCoordinator _mappingCoordinator;
        private readonly INotificationStrategyProviderFactory _notificationStrategyProviderFactory;

        /// <summary>
        /// Cache fields stay null until the matching GetOrCreate method first succeeds, and are
        /// then returned unchanged. A constructor that throws leaves its field null, so the next
        /// call tries again.
        /// </summary>
        private IRuleFacade _ruleFacade;
        private ITimerHandler _timerHandler;
        private IAlarmFacade _alarmFacade;
        private INotificationFacade _notificationFacade;
        private AssetPerformanceManagementFacade _assetPerformanceManagementFacade;
        private AssetPerformanceManagementHandler _assetPerformanceManagementHandler;
        /// <summary>
        /// One lock serializes construction of every cached object. Monitor locks are reentrant,
        /// which lets GetOrCreateRuleFacade call GetOrCreateNotificationFacade while it already
        /// holds the lock.
        /// </summary>
        private readonly object _facadeLock = new object();

        /// <summary>
        /// Set by the first Dispose call, so later calls do nothing.
        /// </summary>
        private bool _disposed;

        [ImportingConstructor]
        public FacadeFactory(
            IDataStoreFactory dataStoreFactory,
            IMappingCoordinator mappingCoordinator,
            INotificationStrategyProviderFactory notificationStrategyProviderFactory)
        {
            _dataStoreFactory = dataStoreFactory;
            _mappingCoordinator = mappingCoordinator;
            _notificationStrategyProviderFactory = notificationStrategyProviderFactory;
        }

        public IRuleFacade GetOrCreateRuleFacade(
            IAmqpController amqpController,
            ICalibrationRuleEngine calibrationRuleEngine,
            IServiceSettings serviceSettings,
            ITraceLogger traceLogger)
        {
            // The unlocked check lets calls after creation return without taking the lock. The
            // second check inside the lock stops two threads that both saw null from building two
            // facades.
            if (_ruleFacade is null)
            {
                lock (_facadeLock)
                {
                    if (_ruleFacade is null)
                    {
                        // The rule facade needs the data store and the shared notification facade.
                        // Its constructor reads or creates the default rule, so it can throw and
                        // leave _ruleFacade null.
                        var calibrationRuleDataStore = _dataStoreFactory.GetOrCreateCalibrationRuleDataStore(serviceSettings,
                                                                                                             traceLogger);
                        // Reuses the cached notification facade if one exists, so rule
                        // notifications and direct notification calls go through the same
                        // instance.
                        var notificationFacade = GetOrCreateNotificationFacade(amqpController, traceLogger);
                        _ruleFacade = new RuleFacade(calibrationRuleEngine, notificationFacade, calibrationRuleDataStore,
                                                     _mappingCoordinator, traceLogger);
                    }
                }
            }

            return _ruleFacade;
        }

        public ITimerHandler GetOrCreateTimerHandler(
            IAmqpController amqpController,
            ICalibrationRuleEngine calibrationRuleEngine,
            IServiceSettings serviceSettings,
            ITraceLogger traceLogger)
        {
            if (_timerHandler is null)
            {
                lock (_facadeLock)
                {
                    if (_timerHandler is null)
                    {
                        _timerHandler = new TimerHandler(amqpController, calibrationRuleEngine, serviceSettings, traceLogger);
                    }
                }
            }

            return _timerHandler;
        }

        public IAlarmFacade GetOrCreateAlarmFacade(
            IAmqpController amqpController,
            ITraceLogger traceLogger)
        {
            if (_alarmFacade is null)
            {
                lock (_facadeLock)
                {
                    if (_alarmFacade is null)
                    {
                        _alarmFacade = new AlarmFacade(amqpController, _mappingCoordinator, traceLogger);
                    }
                }
            }

            return _alarmFacade;
        }

        public IAssetPerformanceManagementFacade GetOrCreateAssetPerformanceManagementFacade(
            IAmqpController amqpController,
            ITraceLogger traceLogger)
        {
            if (_assetPerformanceManagementFacade is null)
            {
                lock (_facadeLock)
                {
                    if (_assetPerformanceManagementFacade is null)
                    {
                        _assetPerformanceManagementFacade = new AssetPerformanceManagementFacade(
                                                                amqpController, _mappingCoordinator, traceLogger);
                    }
                }
            }

            return _assetPerformanceManagementFacade;
        }

        public IAssetPerformanceManagementHandler GetOrCreateAssetPerformanceManagementHandler(
            IAmqpController amqpController,
            ICalibrationRuleEngine calibrationRuleEngine,
            ITraceLogger traceLogger)
        {
            if (_assetPerformanceManagementHandler is null)
            {
                lock (_facadeLock)
                {
                    if (_assetPerformanceManagementHandler is null)
                    {
                        _assetPerformanceManagementHandler = new AssetPerformanceManagementHandler(
                            amqpController, calibrationRuleEngine, traceLogger);
                    }
                }
            }

            return _assetPerformanceManagementHandler;
        }

        public INotificationFacade GetOrCreateNotificationFacade(
            IAmqpController amqpController,
            ITraceLogger traceLogger)
        {
            if (_notificationFacade is null)
            {
                lock (_facadeLock)
                {
                    if (_notificationFacade is null)
                    {
                        // The strategy provider comes from its own factory and is fetched only
                        // when the notification facade is first built.
                        var notificationStrategyProvider =
                            _notificationStrategyProviderFactory.GetOrCreateNotificationStrategyProvider(traceLogger);
                        _notificationFacade = new NotificationFacade(notificationStrategyProvider, amqpController, traceLogger);
                    }
                }
            }

            return _notificationFacade;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Standard dispose pattern: managed members are released only when this is reached through
        /// Dispose with disposing set to true.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (_disposed)
            {
                return;
            }

            if (disposing)
            {
                // Only these two cached objects are disposed, and the null-conditional calls skip
                // any that were never created.
                _timerHandler?.Dispose();
                _assetPerformanceManagementHandler?.Dispose();
            }

            _disposed = true;
        }
    }
}
