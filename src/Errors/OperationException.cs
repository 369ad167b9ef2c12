using NationalInstruments.Skyline.MessageBus;
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.Errors
{
    /// <summary>
    /// This exception contains the error code which occurred. These error codes
    /// are defined in the relevant module.
    /// </summary>
    [Serializable]
    public class OperationException : Exception
    {
        /// <summary>
        /// Initializes a new instance of <see cref="OperationException"/> with default exception
        /// </summary>
        public OperationException()
        {
        }

        /// <summary>
        /// Initializes a new instance of <see cref="OperationException"/> with a specified message
        /// </summary>
        /// <param name="message">Specified message that describes the error</param>
        public OperationException(string message) : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of <see cref="OperationException"/> with a specified exception
        /// </summary>
        /// <param name="message">Specified message that describes the error</param>
        /// <param name="exception">Specified inner exception</param>
        public OperationException(string message, Exception exception) : base(message, exception)
        {
        }

        /// <summary>
        /// Initializes a new instance of <see cref="OperationException"/> with an errorCode and AggregateException
        /// </summary>
        /// <param name="errorCode">Specifies error code</param>
        /// <param name="aggregateException">Specifies aggregate exception</param>
        /// <param name="args">Specifies inputs for string format</param>
        public OperationException(ErrorCode errorCode, AggregateException aggregateException, params string[] args) : this(errorCode, args)
        {
            // Chains to the error-code constructor first, so Error and Args are set before the
            // aggregate is stored.
            AggregateException = aggregateException;
        }

        /// <summary>
        /// Initializes a new instance of <see cref="OperationException"/> with an errorCode and message
        /// </summary>
        /// <param name="errorCode">Specifies error code</param>
        /// <param name="args">Specifies inputs for string format</param>
        public OperationException(ErrorCode errorCode, params string[] args)
        {
            // Message is left at the base default; the readable text comes from the error code's
            // message formatted with Args.
            Error = errorCode;
            Args = args;
        }

        /// <summary>
        /// Initializes a new instance of <see cref="OperationException"/> with a specified serialization info and streaming context
        /// </summary>
        /// <param name="info">Specified serialization info</param>
        /// <param name="context">Specified streaming context</param>
        protected OperationException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            Error = (ErrorCode)info.GetValue(nameof(Error), typeof(ErrorCode));
            Args = (string[])info.GetValue(nameof(Args), typeof(string[]));
        }

        /// <summary>
        /// Gets error code associated with this exception.
        /// </summary>
        public ErrorCode Error { get; }

        /// <summary>
        /// Gets aggregate exception associated with this exception.
        /// </summary>
        public AggregateException AggregateException { get; }

        /// <summary>
        /// Gets list of args of this exception.
        /// </summary>
        public string[] Args { get; }
        /// <summary>
        /// When overridden in a derived class, sets the <see cref="T:System.Runtime.Serialization.SerializationInfo" /> with information about the exception.
        /// </summary>
        /// <param name="info">The <see cref="T:System.Runtime.Serialization.SerializationInfo" /> that holds the serialized object data about the exception being thrown.</param>
        /// <param name="context">The <see cref="T:System.Runtime.Serialization.StreamingContext" /> that contains contextual information about the source or destination.</param>
        /// <exception cref="T:System.ArgumentNullException">
        /// The <paramref name="info" /> parameter is a null reference (Nothing in Visual Basic).</exception>
        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Rejecting null info first keeps AddValue and base serialization from running with a
            // missing target.
            if (info == null)
            {
                throw new ArgumentNullException(nameof(info));
            }

            // Error and Args are written and read back by the serialization constructor;
            // AggregateException is not serialized, so it is missing after deserialization.
            info.AddValue(nameof(Error), Error);
            info.AddValue(nameof(Args), Args);
            base.GetObjectData(info, context);
        }
    }
}
