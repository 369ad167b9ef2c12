using System.ComponentModel.Composition;
using NationalInstruments.Skyline.MessageBus;
using NationalInstruments.Skyline.MessageBus.Extensibility;
using NationalInstruments.Skyline.MessageBus.Interfaces;

namespace NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.Communication.Amqp
{
    /// <summary>
    /// Default factory that constructs the <see cref="AmqpServiceCommunicator"/>.
    /// </summary>
    [Export(typeof(IAmqpServiceCommunicatorFactory))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal class AmqpServiceCommunicatorFactory : IAmqpServiceCommunicatorFactory
    {
        /// <summary>
        /// Construct the <see cref="AmqpServiceCommunicator"/>.
        /// </summary>
        /// <param name="workSubscriber">The subscriber that listens for work.</param>
        /// <param name="instanceSubscriber">The subscriber that listens for messages sent specifically to this service.</param>
        /// <param name="messageService">Publishes messages to other clients.</param>
        public IAmqpServiceCommunicator CreateAmqpCommunicator(IMessageSubscriber workSubscriber, IMessageSubscriber instanceSubscriber, MessageService messageService)
        {
            // The factory is shared, but each call returns a new communicator built on the given
            // subscribers and message service. Callers that want a single communicator must keep
            // the result themselves.
            return new AmqpServiceCommunicator(workSubscriber, instanceSubscriber, messageService);
        }
    }
}
