using NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.Communication.Amqp;
using NationalInstruments.Skyline.MessageBus.Interfaces;
using NationalInstruments.Skyline.Shared.Service;

namespace NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.AppServices
{
    /// <summary>
    /// Factory class used to return concrete implementations of <see cref="ICalibrationRuleEngine" />
    /// </summary>
    internal interface ICalibrationRuleEngineFactory
    {
        /// <summary>
        /// Gets or creates a calibration rule engine.
        /// </summary>
        /// <param name="amqpController">The amqp controller.</param>
        /// <param name="serviceSettings">The service settings.</param>
        /// <param name="traceLogger">The trace logger.</param>
        /// <returns>A <see cref="ICalibrationRuleEngine"/></returns>
        ICalibrationRuleEngine GetOrCreateCalibrationRuleEngine(
            IAmqpController amqpController,
            IServiceSettings serviceSettings,
            ITraceLogger traceLogger);
    }
}
