/*
 * Builds one calibration rule engine and hands the same instance to every caller. The engine is
 * wired to a calibration rule data store and to asset performance management and alarm facades,
 * all taken from the injected factories. MEF exports the factory as a shared part, and the engine
 * is created on the first call.
 */
using System.ComponentModel.Composition;
using NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.Communication.Amqp;
using NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.Core;
using NationalInstruments.Skyline.MessageBus.Interfaces;
using NationalInstruments.Skyline.Shared.Service;

namespace NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.AppServices
{
    [Export(typeof(ICalibrationRuleEngineFactory))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal class CalibrationRuleEngineFactory : ICalibrationRuleEngineFactory
    {
        private readonly IDataStoreFactory _dataStoreFactory;

        private readonly IFacadeFactory _facadeFactory;

        private ICalibrationRuleEngine _calibrationRuleEngine;

        private readonly object _lock = new object();

        [ImportingConstructor]
        public CalibrationRuleEngineFactory(IDataStoreFactory dataStoreFactory, IFacadeFactory facadeFactory)
        {
            _dataStoreFactory = dataStoreFactory;
            _facadeFactory = facadeFactory;
        }

        public ICalibrationRuleEngine GetOrCreateCalibrationRuleEngine(IAmqpController amqpController, IServiceSettings serviceSettings, ITraceLogger traceLogger)
        {
            // Double-checked locking: the unlocked check skips the lock once the engine exists,
            // and the check inside the lock stops two threads that both saw null from each
            // building an engine.
            if (_calibrationRuleEngine == null)
            {
                lock (_lock)
                {
                    if (_calibrationRuleEngine == null)
                    {
                        // Only the first call's controller, settings and logger are used; later
                        // calls get the same engine whatever they pass.
                        var calibrationRuleDataStore = _dataStoreFactory.GetOrCreateCalibrationRuleDataStore(serviceSettings, traceLogger);
                        var assetPerformanceManagementFacade = _facadeFactory.GetOrCreateAssetPerformanceManagementFacade(amqpController, traceLogger);
                        var alarmFacade = _facadeFactory.GetOrCreateAlarmFacade(amqpController, traceLogger);
                        _calibrationRuleEngine = new CalibrationRuleEngine(assetPerformanceManagementFacade, calibrationRuleDataStore, alarmFacade, traceLogger);
                    }
                }
            }

            return _calibrationRuleEngine;
        }
    }
}
