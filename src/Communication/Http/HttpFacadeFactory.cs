/*
 * Builds the rule engine's HTTP facade once and hands the same instance to every later caller. The
 * first call obtains a rule facade from the injected facade factory, then wraps it with the
 * mapping coordinator in a RuleEngineWebServiceFacade. The export is shared, so the container
 * gives every importer this one factory and its cached facade.
 */
using System.ComponentModel.Composition;
using NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.AppServices;
using NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.Communication.Amqp;
using NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.Http;
using NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.Infrastructure.Mappers;
using NationalInstruments.Skyline.MessageBus.Interfaces;
using NationalInstruments.Skyline.Shared.Service;

namespace NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.Communication.Http
{
    /// <summary>
    /// The <see cref="HttpFacadeFactory" /> is responsible for creating the facade that handles
    /// http requests coming into the service.
    /// </summary>
    [Export(typeof(IHttpFacadeFactory))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal class HttpFacadeFactory : IHttpFacadeFactory
    {
        private readonly IFacadeFactory _facadeFactory;
        private readonly IMappingCoordinator _mappingCoordinator;

        /// <summary>
        /// Guards creation of the cached facade so that concurrent first calls build only one
        /// instance.
        /// </summary>
        private readonly object _lock = new object();
        private IAssetPerformanceManagementRuleEngineWebService _ruleEngineHttpFacade;

        /// <summary>
        /// Initializes a new instance of the <see cref="HttpFacadeFactory" /> class.
        /// </summary>
        [ImportingConstructor]
        public HttpFacadeFactory(IFacadeFactory facadeFactory, IMappingCoordinator mappingCoordinator)
        {
            _facadeFactory = facadeFactory;
            _mappingCoordinator = mappingCoordinator;
        }

        /// <summary>
        /// Checks the cache outside the lock for the fast path and again inside it, so a caller
        /// that waited on the lock reuses the facade another thread built. Once the facade is
        /// built, later calls return it and their arguments are not used.
        /// </summary>
        public IAssetPerformanceManagementRuleEngineWebService GetOrCreateRuleEngineHttpFacade(IAmqpController amqpController, ICalibrationRuleEngine calibrationRuleEngine, IServiceSettings serviceSettings, ITraceLogger traceLogger)
        {
            if (_ruleEngineHttpFacade == null)
                lock (_lock)
                    if (_ruleEngineHttpFacade == null)
                    {
                        var ruleFacade = _facadeFactory.GetOrCreateRuleFacade(amqpController, calibrationRuleEngine, serviceSettings, traceLogger);
                        _ruleEngineHttpFacade = new RuleEngineWebServiceFacade(ruleFacade, calibrationRuleEngine, _mappingCoordinator, serviceSettings, traceLogger);
                    }

            return _ruleEngineHttpFacade;
        }
    }
}
