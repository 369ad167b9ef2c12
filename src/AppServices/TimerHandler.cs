/*
 * Runs the calibration rule engine on a recurring timer driven by the AMQP controller. The
 * constructor reads the TimerInterval setting, falling back to 60.0, registers that interval with
 * the controller and subscribes to its TimerLapped event. Each lap starts a background task that
 * runs the rules and logs any exception with an error code. Dispose unsubscribes from the event.
 */
using NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.Communication.Amqp;
using NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.Errors;
using NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.Infrastructure;
using NationalInstruments.Skyline.MessageBus.Interfaces;
using NationalInstruments.Skyline.Shared.Service;
using System;
using System.Threading.Tasks;

namespace NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.AppServices
{
    internal class TimerHandler : ITimerHandler, IDisposable
    {
        internal const double DefaultTimerInterval = 60.0;

        internal const string TimerIntervalConfigurationKey = "TimerInterval";

        private readonly IAmqpController _amqpController;

        private readonly ICalibrationRuleEngine _calibrationRuleEngine;

        private readonly ITraceLogger _traceLogger;

        private bool _disposed;

        public TimerHandler(IAmqpController amqpController, ICalibrationRuleEngine calibrationRuleEngine, IServiceSettings serviceSettings, ITraceLogger traceLogger)
        {
            _amqpController = amqpController;
            _calibrationRuleEngine = calibrationRuleEngine;
            _traceLogger = traceLogger;
            // A missing TimerInterval setting gives DefaultTimerInterval, 60.0; the value is
            // passed unchanged to RegisterForTimelyNotifications, which decides its unit.
            var serviceInterval = serviceSettings.GetSettingOrDefault(TimerIntervalConfigurationKey, DefaultTimerInterval);
            RegisterForNotifications(serviceInterval);
        }

        /// <summary>
        /// Public and unguarded, so each call registers again and adds another TimerLapped
        /// subscription; after two calls every lap starts two runs, and Dispose removes only one of
        /// them.
        /// </summary>
        public void RegisterForNotifications(double timerInterval)
        {
            _amqpController.RegisterForTimelyNotifications(timerInterval);
            _amqpController.TimerLapped += OnTimerLapped;
        }

        private void OnTimerLapped(object sender, EventArgs e)
        {
            RunRulesOnDifferentThread();
        }

        private void RunRulesOnDifferentThread()
        {
            // Nothing awaits the task, and no check stops a lap from starting a run while the
            // previous one is still going.
            new Task(RunRules).Start();
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void RunRules()
        {
            try
            {
                _calibrationRuleEngine.RunCalibrationRules();
            }
            catch (Exception e)
            {
                var errorCode = AssetPerformanceManagementRuleEngineServiceErrorCodes.RunCalibrationRulesFailed;
                LoggerHelper.LogExceptionWithErrorCode(_traceLogger, e, errorCode);
            }
        }

        #region IDisposable Support

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Later Dispose calls return here and leave the event subscription untouched.
            if (_disposed)
            {
                return;
            }

            if (disposing)
            {
                _amqpController.TimerLapped -= OnTimerLapped;
            }

            _disposed = true;
        }

        #endregion
    }
}
