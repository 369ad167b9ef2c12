/*
 * Runs the calibration rule engine as a managed service that is exported through MEF. The
 * constructor pulls four factories from a composition host. TrySetConfiguration turns the section
 * named by Name into service settings. GoLive then builds the pieces in a fixed order: first the
 * AMQP controller, then the rule engine with its timer and asset handlers, then the HTTP handler,
 * and only after all of these does it run the calibration rules. Dispose releases the HTTP
 * handler, the AMQP controller and the facade factory once, then defers to the base class.
 */
using NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.AppServices;
using NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.Communication;
using NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.Communication.Amqp;
using NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.Communication.Http;
using NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.Errors;
using NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.Http;
using NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.Infrastructure.Composition;
using NationalInstruments.Skyline.MessageBus;
using NationalInstruments.Skyline.Shared.Service;
using NationalInstruments.Skyline.SkylineMessageLibrary.ConfigurationMessages;
using NationalInstruments.Skyline.SkylineUtilities;
using NationalInstruments.Skyline.SkylineUtilities.WebServices;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Threading;

namespace NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine
{
    [Export(typeof(ManagedServiceBase))]
    [ExportMetadata("ServiceName", Name)]
    [ExportMetadata("Option", "-apmrule")]
    internal class AssetPerformanceManagementRuleEngineService : ManagedServiceBase
    {
        /// <summary>
        /// Serves both as the name given to the service builder and as the configuration section
        /// key that TrySetConfiguration looks up.
        /// </summary>
        public const string Name = "AssetPerformanceManagementRuleEngine";
        private readonly IAmqpControllerFactory _amqpControllerFactory;
        private readonly IHttpFacadeFactory _httpFacadeFactory;
        private readonly IFacadeFactory _facadeFactory;
        private readonly ICalibrationRuleEngineFactory _calibrationRuleEngineFactory;
        /// <summary>
        /// Stays null until TrySetConfiguration finds its section; the GoLive helpers pass it to
        /// the factories as it is.
        /// </summary>
        private IServiceSettings _serviceSettings;
        /// <summary>
        /// Assigned by InitializeAmqpController. InitializeRuleEngine and StartHttpHandler both
        /// pass it on, so it has to be created before either of them runs.
        /// </summary>
        private IAmqpController _amqpController;

        /// <summary>
        /// The bootstrapper's http handler. Responsible for creating the facade objects,
        /// redirecting traffic to the facade objects, and handling service shutdown.
        /// </summary>
        private HttpHandler<IAssetPerformanceManagementRuleEngineWebService> _httpHandler;
        /// <summary>
        /// Set by the first Dispose call so that later calls do nothing.
        /// </summary>
        private bool _disposed;

        /// <summary>
        /// Creates a new instance of the <see cref="AssetPerformanceManagementRuleEngineService"/>.
        /// </summary>
        /// <param name="shutdownEvent">A <see cref="ManualResetEvent"/> to synchronize service shutdown.</param>
        [ImportingConstructor]
        public AssetPerformanceManagementRuleEngineService([Import] ManualResetEvent shutdownEvent)
            : base(new ManagedServiceBuilder(Name), shutdownEvent)
        {
            // Only the shutdown event comes in as a constructor import; the four factories are
            // taken from this separate composition host instead.
            var compositionHost = SkylineCompositionHostFactory.CreateSkylineCompositionHost();
            _amqpControllerFactory = compositionHost.GetExportedValue<IAmqpControllerFactory>();
            _httpFacadeFactory = compositionHost.GetExportedValue<IHttpFacadeFactory>();
            _facadeFactory = compositionHost.GetExportedValue<IFacadeFactory>();
            _calibrationRuleEngineFactory = compositionHost.GetExportedValue<ICalibrationRuleEngineFactory>();

            Initialize();
        }

        /// <inheritdoc />
        protected override Error TrySetConfiguration(List<SectionKeyValues> sections)
        {
            // Looks for the section whose name equals Name. A null result means the section is
            // missing.
            var alarmsConfiguration = ConfigurationManagerService.GetSection(sections, Name);
            if (alarmsConfiguration == null)
            {
                // Returns the error without calling the base method and without touching
                // _serviceSettings.
                TraceLogger.Error(AssetPerformanceManagementRuleEngineServiceErrorCodes.InvalidConfiguration.Message);
                return new Error(AssetPerformanceManagementRuleEngineServiceErrorCodes.InvalidConfiguration);
            }

            // The settings are replaced before the base configuration step runs.
            _serviceSettings = new ServiceSettings(alarmsConfiguration);
            return base.TrySetConfiguration(sections);
        }

        /// <inheritdoc />
        protected override void GoLive()
        {
            // The rule engine, both handlers and the HTTP facade all receive _amqpController, so
            // it is built first. RunCalibrationRules is called last, after the HTTP handler is in
            // place.
            InitializeAmqpController();
            base.GoLive();
            var ruleEngine = InitializeRuleEngine();
            StartHttpHandler(ruleEngine);
            ruleEngine.RunCalibrationRules();
        }

        private void StartHttpHandler(ICalibrationRuleEngine calibrationRuleEngine)
        {
            // Each call wraps the base class's current MessageService, WorkSubscriber and
            // InstanceSubscriber in a new wrapper.
            var messageCommunicationWrapper = CreateMessageCommunicationWrapper();
            var httpFacade = _httpFacadeFactory.GetOrCreateRuleEngineHttpFacade(
                _amqpController,
                calibrationRuleEngine,
                _serviceSettings,
                TraceLogger);
            // The handler is kept in a field so that Dispose can release it.
            _httpHandler = new AssetPerformanceManagementRuleEngineHttpHandler(
                messageCommunicationWrapper.MessageService,
                messageCommunicationWrapper.WorkSubscriber,
                messageCommunicationWrapper.InstanceSubscriber,
                httpFacade);
        }

        private IMessageCommunicationWrapper CreateMessageCommunicationWrapper()
        {
            return new MessageCommunicationWrapper(
                MessageService,
                WorkSubscriber,
                InstanceSubscriber);
        }

        private void InitializeAmqpController()
        {
            var messageCommunicationWrapper = CreateMessageCommunicationWrapper();
            _amqpController = _amqpControllerFactory.GetOrCreateAmqpController(messageCommunicationWrapper, TraceLogger);
        }

        private ICalibrationRuleEngine InitializeRuleEngine()
        {
            var calibrationRuleEngine = _calibrationRuleEngineFactory.GetOrCreateCalibrationRuleEngine(_amqpController, _serviceSettings, TraceLogger);
            // The handlers returned here are not kept; Dispose later disposes _facadeFactory as a
            // whole.
            _facadeFactory.GetOrCreateTimerHandler(_amqpController, calibrationRuleEngine, _serviceSettings, TraceLogger);
            _facadeFactory.GetOrCreateAssetPerformanceManagementHandler(_amqpController, calibrationRuleEngine, TraceLogger);
            return calibrationRuleEngine;
        }

        /// <summary>
        /// Called when the service exits or is shut down.
        /// </summary>
        /// <param name="disposing">Whether or not the service is being shut down.</param>
        protected override void Dispose(bool disposing)
        {
            // Because of this check, repeated calls dispose the handler and controller at most
            // once.
            if (_disposed)
            {
                return;
            }

            // Owned objects are released only when disposing is true. The flag is set and the base
            // method is called in either case.
            if (disposing)
            {
                if (_httpHandler != null)
                {
                    _httpHandler.Dispose();
                }

                if (_amqpController != null)
                {
                    _amqpController.Dispose();
                }

                _facadeFactory?.Dispose();
            }

            _disposed = true;

            // The base class is disposed after this class's own resources.
            base.Dispose(disposing);
        }
    }
}
