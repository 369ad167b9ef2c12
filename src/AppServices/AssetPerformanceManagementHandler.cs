/*
 * Runs the calibration rule engine in the background whenever the AMQP controller reports a
 * calibration policy update. The constructor subscribes to the controller's
 * CalibrationPolicyUpdated event. Each event starts a new task that calls RunCalibrationRules and
 * logs any exception with an error code, so a failed run never reaches the code that raised the
 * event. Dispose removes the subscription, and after that updates no longer start runs.
 */
using NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.Communication.Amqp;
using NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.Errors;
using NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.Infrastructure;
using NationalInstruments.Skyline.MessageBus.Interfaces;
using System;
using System.Threading.Tasks;

namespace NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.AppServices
{
    internal class AssetPerformanceManagementHandler : IAssetPerformanceManagementHandler, IDisposable
    {
        private readonly IAmqpController _amqpController;

        private readonly ICalibrationRuleEngine _calibrationRuleEngine;

        private readonly ITraceLogger _traceLogger;

        private bool _disposed;

        public AssetPerformanceManagementHandler(IAmqpController amqpController, ICalibrationRuleEngine calibrationRuleEngine, ITraceLogger traceLogger)
        {
            _amqpController = amqpController;
            _calibrationRuleEngine = calibrationRuleEngine;
            _traceLogger = traceLogger;
            // Subscribing in the constructor means the handler reacts from the moment it is built;
            // Dispose removes this same handler.
            _amqpController.CalibrationPolicyUpdated += OnCalibrationPolicyUpdated;
        }

        private void OnCalibrationPolicyUpdated(object sender, CalibrationPolicyUpdatedEventArgs e)
        {
            RunRulesOnDifferentThread();
        }

        private void RunRulesOnDifferentThread()
        {
            // Starts the run on the default task scheduler and returns at once, so the event
            // raiser is not blocked; nothing awaits the task, and a new update can start a run
            // while an earlier one is still going.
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
            // Repeated Dispose calls return here, so the event is unsubscribed at most once.
            if (_disposed)
            {
                return;
            }

            if (disposing)
            {
                _amqpController.CalibrationPolicyUpdated -= OnCalibrationPolicyUpdated;
            }

            _disposed = true;
        }

        #endregion
    }
}
