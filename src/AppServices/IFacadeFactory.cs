using System;
using NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.Communication.Amqp;
using NationalInstruments.Skyline.MessageBus.Interfaces;
using NationalInstruments.Skyline.Shared.Service;

namespace NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.AppServices
{
    /// <summary>
    /// A factory building instances of concrete <see cref="IRuleFacade"/>s.
    /// </summary>
    internal interface IFacadeFactory : IDisposable
    {
        /// <summary>
        /// Gets or creates an instance of a specific <see cref="IRuleFacade"/>.
        /// </summary>
        /// <param name="amqpController">The AMQP controller.</param>
        /// <param name="calibrationRuleEngine">The calibration rule engine.</param>
        /// <param name="serviceSettings">The service settings.</param>
        /// <param name="traceLogger">The trace logger.</param>
        /// <returns>An instance of a <see cref="IRuleFacade" /></returns>
        IRuleFacade GetOrCreateRuleFacade(
            IAmqpController amqpController,
            ICalibrationRuleEngine calibrationRuleEngine,
            IServiceSettings serviceSettings,
            ITraceLogger traceLogger);

        /// <summary>
        /// Gets or creates the timer handler.
        /// </summary>
        /// <param name="amqpController">The AMQP controller.</param>
        /// <param name="calibrationRuleEngine">The calibration rule engine.</param>
        /// <param name="serviceSettings">The service settings.</param>
        /// <param name="traceLogger">The trace logger.</param>
        /// <returns>An instance of a <see cref="ITimerHandler" /></returns>
        ITimerHandler GetOrCreateTimerHandler(
            IAmqpController amqpController,
            ICalibrationRuleEngine calibrationRuleEngine,
            IServiceSettings serviceSettings,
            ITraceLogger traceLogger);

        /// <summary>
        /// Gets or creates an instance of a specific <see cref="IAlarmFacade"/>.
        /// </summary>
        /// <param name="amqpController">The AMQP controller.</param>
        /// <param name="traceLogger">The trace logger.</param>
        /// <returns>An instance of a <see cref="IAlarmFacade" /></returns>
        IAlarmFacade GetOrCreateAlarmFacade(
            IAmqpController amqpController,
            ITraceLogger traceLogger);

        /// <summary>
        /// Gets or creates an instance of a specific <see cref="IAssetPerformanceManagementFacade"/>.
        /// </summary>
        /// <param name="amqpController">The AMQP controller.</param>
        /// <param name="traceLogger">The trace logger.</param>
        /// <returns>An instance of a <see cref="IAssetPerformanceManagementFacade" /></returns>
        IAssetPerformanceManagementFacade GetOrCreateAssetPerformanceManagementFacade(
            IAmqpController amqpController,
            ITraceLogger traceLogger);

        /// <summary>
        /// Gets or creates the asset performance management handler.
        /// </summary>
        /// <param name="amqpController">The amqp controller.</param>
        /// <param name="calibrationRuleEngine">The calibration rule engine.</param>
        /// <param name="traceLogger">The trace logger.</param>
        /// <returns>An instance of a <see cref="IAssetPerformanceManagementHandler" /></returns>
        IAssetPerformanceManagementHandler GetOrCreateAssetPerformanceManagementHandler(
            IAmqpController amqpController,
            ICalibrationRuleEngine calibrationRuleEngine,
            ITraceLogger traceLogger);

        /// <summary>
        /// Gets or creates the notification facade.
        /// </summary>
        /// <param name="amqpController">The amqp controller.</param>
        /// <param name="traceLogger">The trace logger.</param>
        /// <returns>An instance of a <see cref="INotificationFacade" /></returns>
        INotificationFacade GetOrCreateNotificationFacade(
            IAmqpController amqpController,
            ITraceLogger traceLogger);
    }
}
