/*
 * Converts each domain alarm instance to the service's alarm model through the mapping coordinator
 * and hands it to the AMQP controller, which publishes a create-or-update request. Alarms are
 * processed one at a time in input order, and the first failure ends the loop.
 */
using System;
using System.Collections.Generic;
using NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.Communication.Amqp;
using NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.Core.Model;
using NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.Errors;
using NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.Infrastructure;
using NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.Infrastructure.Mappers;
using NationalInstruments.Skyline.MessageBus.Interfaces;

namespace NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.AppServices
{
    internal class AlarmFacade : IAlarmFacade
    {
        private readonly IAmqpController _amqpController;
        private readonly ITraceLogger _traceLogger;
        private readonly IMappingCoordinator _mappingCoordinator;

        public AlarmFacade(IAmqpController amqpController, IMappingCoordinator mappingCoordinator, ITraceLogger traceLogger)
        {
            _amqpController = amqpController;
            _mappingCoordinator = mappingCoordinator;
            _traceLogger = traceLogger;
        }

        public void CreateOrUpdateAlarmInstances(IEnumerable<AlarmInstanceDomainModel> alarmInstances)
        {
            // If the third of five alarms fails, the first two have already been published and the
            // last two are never attempted.
            foreach (var domainAlarm in alarmInstances)
            {
                try
                {
                    var alarm = _mappingCoordinator.Map<AlarmInstanceDomainModel, Models.AlarmInstance>(domainAlarm);
                    _amqpController.CreateOrUpdateAlarm(alarm);
                }
                catch (Exception exception)
                {
                    const string message = "The create or update operation on the alarm instance failed.";
                    LoggerHelper.LogExceptionWithMessage(_traceLogger, exception, message);
                    // The exception is logged with the message first, then becomes the inner
                    // exception of an OperationException with the same message, so callers see one
                    // exception type for both mapping and publishing failures.
                    throw new OperationException(message, exception);
                }
            }
        }
    }
}
