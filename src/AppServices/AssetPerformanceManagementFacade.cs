/*
 * Fetches assets from the AMQP controller, keeps those that carry external calibration data, and
 * maps them from the message-library asset model to AssetDomainModel. The controller already asks
 * the bus only for assets that support external calibration, and this facade narrows that further
 * to assets whose ExternalCalibration is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.Communication.Amqp;
using NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.Core.Model;
using NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.Errors;
using NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.Infrastructure;
using NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.Infrastructure.Mappers;
using NationalInstruments.Skyline.MessageBus.Interfaces;

namespace NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.AppServices
{
    internal class AssetPerformanceManagementFacade : IAssetPerformanceManagementFacade
    {
        private readonly IAmqpController _amqpController;
        private readonly IMappingCoordinator _mappingCoordinator;
        private readonly ITraceLogger _traceLogger;

        public AssetPerformanceManagementFacade(IAmqpController amqpController, IMappingCoordinator mappingCoordinator, ITraceLogger traceLogger)
        {
            _amqpController = amqpController;
            _mappingCoordinator = mappingCoordinator;
            _traceLogger = traceLogger;
        }

        public IEnumerable<AssetDomainModel> RetrieveCalibratedAssets()
        {
            try
            {
                var allAssets = _amqpController.RetrieveCalibratedAssets();
                // Where is deferred, so the predicate runs when the sequence is enumerated, which
                // may happen inside Map or later in the caller.
                var calibratedAssets = allAssets.Where(a => a.ExternalCalibration != null);
                var mappedAssets = _mappingCoordinator.Map<SkylineMessageLibrary.AssetPerformanceManagementMessageObjects.AssetModel, AssetDomainModel>(calibratedAssets);
                return mappedAssets;
            }
            catch (Exception ex)
            {
                var errorCode = AssetPerformanceManagementRuleEngineServiceErrorCodes.HandleCallbackForQueryAssetsError;
                LoggerHelper.LogExceptionWithErrorCode(_traceLogger, ex, errorCode);
                // Any failure, including one rethrown by the controller, is logged with
                // HandleCallbackForQueryAssetsError and replaced by an OperationException that
                // holds only that code; the caught exception is not attached.
                throw new OperationException(errorCode);
            }
        }
    }
}
