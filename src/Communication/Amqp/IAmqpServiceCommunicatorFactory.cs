using NationalInstruments.Skyline.MessageBus;
using NationalInstruments.Skyline.MessageBus.Interfaces;

namespace NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.Communication.Amqp
{
    /// <summary>
    /// Factory class responsible for creating an instance of <see cref="IAmqpServiceCommunicator"/>.
    /// </summary>
    internal interface IAmqpServiceCommunicatorFactory
    {
        /// <summary>
        /// Creates an AMQP communicator.
        /// </summary>
        /// <param name="workSubscriber">The work subscriber.</param>
        /// <param name="instanceSubscriber">The instance subscriber.</param>
        /// <param name="messageService">The message service.</param>
        /// <returns>An <see cref="IAmqpServiceCommunicator" /></returns>
        IAmqpServiceCommunicator CreateAmqpCommunicator(
            IMessageSubscriber workSubscriber,
            IMessageSubscriber instanceSubscriber,
            MessageService messageService);
    }
}
