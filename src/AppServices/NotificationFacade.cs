/*
 * Puts two notification strategy operations behind one facade. CreateDefaultNotificationStrategies
 * takes the predefined strategies from the strategies provider and asks the AMQP controller to
 * create them. GetNotificationStrategyById asks the controller for one strategy. Both methods log
 * any exception with their own error code and then throw an OperationException carrying that code.
 */
using NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.Communication.Amqp;
using NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.Errors;
using NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.Infrastructure;
using NationalInstruments.Skyline.MessageBus.Interfaces;
using NationalInstruments.Skyline.SkylineMessageLibrary.NotificationMessages;
using NationalInstruments.Skyline.Shared.Service;
using System;
using System.Collections.Generic;
using System.Linq;

namespace NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.AppServices
{
    internal class NotificationFacade : INotificationFacade
    {
        private readonly INotificationStrategiesProvider _notificationStrategiesProvider;

        private readonly IAmqpController _amqpController;

        private readonly ITraceLogger _traceLogger;

        public NotificationFacade(INotificationStrategiesProvider notificationStrategiesProvider, IAmqpController amqpController, ITraceLogger traceLogger)
        {
            _notificationStrategiesProvider = notificationStrategiesProvider;
            _amqpController = amqpController;
            _traceLogger = traceLogger;
        }

        public IEnumerable<NotificationStrategy> CreateDefaultNotificationStrategies()
        {
            try
            {
                var predefinedNotificationStrategies = _notificationStrategiesProvider.GetPredefinedNotificationStrategies();

                // With no predefined strategies the controller is not called and an empty sequence
                // is returned, for example when the templates folder is missing or every file
                // failed to parse.
                if (predefinedNotificationStrategies.Any())
                {
                    // The controller's return value is passed back, not the predefined list that
                    // was sent.
                    return _amqpController.CreateNotificationStrategies(predefinedNotificationStrategies);
                }

                return Enumerable.Empty<NotificationStrategy>();
            }
            catch (Exception exception)
            {
                var errorCode = AssetPerformanceManagementRuleEngineServiceErrorCodes.NotificationStrategiesCreationFailed;
                LoggerHelper.LogExceptionWithErrorCode(_traceLogger, exception, errorCode);
                // The new exception carries only the error code; the original exception's details
                // reach only the log written just above.
                throw new OperationException(errorCode);
            }
        }

        public NotificationStrategy GetNotificationStrategyById(string notificationStrategyId)
        {
            try
            {
                // Whatever the controller returns is passed back unchanged; only exceptions are
                // translated.
                return _amqpController.RetrieveNotificationStrategyWithId(notificationStrategyId);
            }
            catch (Exception exception)
            {
                var errorCode = AssetPerformanceManagementRuleEngineServiceErrorCodes.NotificationStrategyRetrievalFailed;
                LoggerHelper.LogExceptionWithErrorCode(_traceLogger, exception, errorCode);
                throw new OperationException(errorCode);
            }
        }
    }
}
