using NationalInstruments.Skyline.MessageBus.Interfaces;
using System;

namespace NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.Communication.Amqp
{
    /// <summary>
    /// Factory class responsible for instantiating an <see cref="IAmqpController"/>
    /// </summary>
    internal interface IAmqpControllerFactory : IDisposable
    {
        /// <summary>
        /// Gets or creates a <see cref="IAmqpController"/>.
        /// </summary>
        /// <param name="messageCommunicationWrapper">The message communication wrapper.</param>
        /// <param name="traceLogger">The trace logger.</param>
        /// <returns>The <see cref="IAmqpController"/></returns>
        IAmqpController GetOrCreateAmqpController(IMessageCommunicationWrapper messageCommunicationWrapper, ITraceLogger traceLogger);
    }
}
