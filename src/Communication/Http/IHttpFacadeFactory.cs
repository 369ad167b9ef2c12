using NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.AppServices;
using NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.Communication.Amqp;
using NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.Http;
using NationalInstruments.Skyline.MessageBus.Interfaces;
using NationalInstruments.Skyline.Shared.Service;

namespace NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.Communication.Http
{
    /// <summary>
    /// A factory for creating instances of concrete implementations of <see cref="IAssetPerformanceManagementRuleEngineWebService"/>.
    /// </summary>
    internal interface IHttpFacadeFactory
    {
        /// <summary>
        /// Gets or creates an instance of <see cref="IAssetPerformanceManagementRuleEngineWebService"/>.
        /// </summary>
        /// <param name="amqpController">The amqp controller.</param>
        /// <param name="calibrationRuleEngine">The calibration rule engine.</param>
        /// <param name="serviceSettings">The service settings.</param>
        /// <param name="traceLogger">The trace logger.</param>
        /// <returns>An instance of <see cref="IAssetPerformanceManagementRuleEngineWebService" /></returns>
        IAssetPerformanceManagementRuleEngineWebService GetOrCreateRuleEngineHttpFacade(
            IAmqpController amqpController,
            ICalibrationRuleEngine calibrationRuleEngine,
            IServiceSettings serviceSettings,
            ITraceLogger traceLogger);
    }
}
