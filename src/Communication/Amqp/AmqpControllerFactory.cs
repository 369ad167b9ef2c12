/*
 * Supplies one shared AmqpController, built on a communicator created from the given message
 * communication wrapper, and disposes that controller when the factory is disposed. The MEF Shared
 * creation policy gives one factory instance per container, and the lazily created controller is
 * cached in a field, so every caller of that factory gets the same controller.
 */
using System;
using System.ComponentModel.Composition;
using NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.Errors;
using NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.Infrastructure;
using NationalInstruments.Skyline.MessageBus.Interfaces;

namespace NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.Communication.Amqp
{
    [Export(typeof(IAmqpControllerFactory))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal class AmqpControllerFactory : IAmqpControllerFactory
    {
        private readonly IAmqpServiceCommunicatorFactory _amqpServiceCommunicatorFactory;
        private readonly object _controllerLock = new object();
        private IAmqpController _amqpController;
        private bool _disposed;

        [ImportingConstructor]
        public AmqpControllerFactory(IAmqpServiceCommunicatorFactory amqpServiceCommunicatorFactory)
        {
            _amqpServiceCommunicatorFactory = amqpServiceCommunicatorFactory;
        }

        public IAmqpController GetOrCreateAmqpController(IMessageCommunicationWrapper messageCommunicationWrapper, ITraceLogger traceLogger)
        {
            // Double-checked creation: the unlocked check skips the lock once a controller exists,
            // and the second check inside the lock stops two racing callers from each building
            // one.
            if (_amqpController == null)
            {
                lock (_controllerLock)
                {
                    if (_amqpController == null)
                    {
                            // Only the wrapper and logger of the first successful call are used;
                            // the arguments of later calls are ignored.
                            var amqpServiceCommunicator = _amqpServiceCommunicatorFactory.CreateAmqpCommunicator(
                                                                                                messageCommunicationWrapper.WorkSubscriber, 
                                                                                                messageCommunicationWrapper.InstanceSubscriber, 
                                                                                                messageCommunicationWrapper.MessageService);
                            _amqpController = new AmqpController(amqpServiceCommunicator, traceLogger);
                    }
                }
            }
            return _amqpController;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (_disposed)
            {
                return;
            }
            if (disposing)
            {
                // Disposing the controller sends its timer unsubscription; nothing happens if no
                // controller was ever created.
                _amqpController?.Dispose();
            }
            _disposed = true;
        }
    }
}
