using NationalInstruments.Skyline.MessageBus;
using NationalInstruments.Skyline.MessageBus.Interfaces;

namespace NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.Communication
{
    /// <summary>
    /// Abstraction of the components used to create and house the information communication (MessageBus) layer.
    /// </summary>
    internal interface IMessageCommunicationWrapper
    {
        /// <summary>
        /// Gets the message service.
        /// </summary>
        /// <value>
        /// The message service.
        /// </value>
        MessageService MessageService { get; }

        /// <summary>
        /// Gets the work subscriber.
        /// </summary>
        /// <value>
        /// The work subscriber.
        /// </value>
        IMessageSubscriber WorkSubscriber { get; }

        /// <summary>
        /// Gets the instance subscriber.
        /// </summary>
        /// <value>
        /// The instance subscriber.
        /// </value>
        IMessageSubscriber InstanceSubscriber { get; }
    }
}
