using NationalInstruments.Skyline.MessageBus;
using NationalInstruments.Skyline.MessageBus.Interfaces;

namespace NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.Communication
{
    /// <summary>
    /// A wrapper for capsulate all direct communication with the message queue.
    /// </summary>
    internal class MessageCommunicationWrapper : IMessageCommunicationWrapper
    {
        /// <summary>
        /// Stores the three dependencies as given, with no null checks. Ownership and disposal stay
        /// with the caller.
        /// </summary>
        public MessageCommunicationWrapper(MessageService messageService, IMessageSubscriber workSubscriber, IMessageSubscriber instanceSubscriber)
        {
            MessageService = messageService;
            // Work and instance subscribers are kept apart so that callers can tell the shared
            // work queue from the per-instance queue.
            WorkSubscriber = workSubscriber;
            InstanceSubscriber = instanceSubscriber;
        }

        /// <summary>
        /// The <see cref="MessageService" /> currently in use by the
        /// adapter. 
        /// </summary>
        public MessageService MessageService { get; }

        /// <summary>
        /// The <see cref="IMessageSubscriber" /> currently in use by the
        /// adapter. 
        /// </summary>
        public IMessageSubscriber WorkSubscriber { get; }

        /// <summary>
        /// The INSTANCE <see cref="IMessageSubscriber" /> currently in use by the
        /// adapter. 
        /// </summary>
        public IMessageSubscriber InstanceSubscriber { get; }
    }
}
