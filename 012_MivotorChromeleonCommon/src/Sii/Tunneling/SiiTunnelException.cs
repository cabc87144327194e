using System;
using System.Security.Permissions;
using System.Runtime.Serialization;

namespace Mivotor.Chromeleon.Common.Sii.Tunneling
{
    /// <summary>
    /// Exception encapsulation class
    /// </summary>
    [Serializable]
    public class SiiTunnelException : Exception
    {
        private const string m_innerExceptionStackTraceId = "m_innerExceptionStackTrace";
        private const string m_innerExceptionMessageId = "m_innerExceptionMessage";
        private const string m_innerExceptionTypeId = "m_innerExceptionType";

        /// <summary>
        /// Default constructor.
        /// </summary>
        public SiiTunnelException()
            : base()
        { }

        /// <summary>
        /// Constructor with given message text.
        /// </summary>
        /// <param name="message">Used text.</param>
        public SiiTunnelException(string message)
            : base(message)
        { }

        /// <summary>
        /// Constructor with given message text and inner exception.
        /// </summary>
        /// <param name="message">Used text.</param>
        /// <param name="inner">Inner exception.</param>
        public SiiTunnelException(string message, Exception inner)
            : base(message)
        {
            // Only text from the inner exception is copied, because the base call gets no inner
            // exception; a null inner throws NullReferenceException here.
            m_innerExceptionStackTrace = inner.StackTrace;
            m_innerExceptionMessage = inner.Message;
            m_innerExceptionType = inner.GetType().ToString();
        }

        #region Serialization

        /// <summary>
        /// Deserialization constructor.
        /// </summary>
        /// <param name="info"><see cref="SerializationInfo"/>.</param>
        /// <param name="context"><see cref="StreamingContext"/>.</param>        
        protected SiiTunnelException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            // These names must equal the ones written in GetObjectData, or deserialization throws
            // on the missing values.
            m_innerExceptionStackTrace = info.GetString(m_innerExceptionStackTraceId);
            m_innerExceptionMessage = info.GetString(m_innerExceptionMessageId);
            m_innerExceptionType = info.GetString(m_innerExceptionTypeId);
        }

        /// <summary>
        /// Adding custom <see cref="SiiTunnelException"/> properties to standard exception serialization.
        /// </summary>
        /// <param name="info">Serialization data encapsulation instance.</param>
        /// <param name="context">Serialization data context information.</param>
        [SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue(m_innerExceptionStackTraceId, m_innerExceptionStackTrace);
            info.AddValue(m_innerExceptionMessageId, m_innerExceptionMessage);
            info.AddValue(m_innerExceptionTypeId, m_innerExceptionType);

            // The base call adds the standard exception fields; the three custom fields are added
            // before it.
            base.GetObjectData(info, context);
        }

        #endregion

        /// <summary>
        /// Inner exception's stack trace.
        /// </summary>
        public string InnerExceptionStackTrace
        {
            get { return m_innerExceptionStackTrace; }
        }
        /// <summary>
        /// The inner exception is kept as strings only, so it can cross the tunnel even if the
        /// receiving side cannot load its type.
        /// </summary>
        private readonly string m_innerExceptionStackTrace;

        /// <summary>
        /// Inner exception's type.
        /// </summary>
        public string InnerExceptionType
        {
            get { return m_innerExceptionType; }
        }
        private readonly string m_innerExceptionType;

        /// <summary>
        /// Inner exception's message.
        /// </summary>
        public string InnerExceptionMessage
        {
            get { return m_innerExceptionMessage; }
        }
        private readonly string m_innerExceptionMessage;        
    }
}
