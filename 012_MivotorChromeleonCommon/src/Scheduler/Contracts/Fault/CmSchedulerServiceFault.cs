/*
 * CmSchedulerServiceFault is a WCF data contract for scheduler service faults. It carries a
 * message and an optional error-reason code, for which ErrorReasonNoTaskFound is one named value.
 * Both values are private fields marked DataMember, and the properties simply wrap them.
 */
using System;
using System.Runtime.Serialization;

namespace Mivotor.Chromeleon.Common.Scheduler.Contracts.Fault
{
    [DataContractAttribute(Name = "CmSchedulerServiceFault")]
    public class CmSchedulerServiceFault : IExtensibleDataObject
    {
        /// <summary>
        /// This is one value a caller can compare ErrorReason against, for example when no matching
        /// task exists.
        /// </summary>
        public static readonly string ErrorReasonNoTaskFound = "NoTaskFound";

        [DataMember(Name = "Message")]
        private string m_Message;

        [DataMember(Name = "ErrorReason")]
        private string m_ErrorReason;

        /// <summary>
        /// The message must be non-null, or the constructor throws. ErrorReason stays null with
        /// this constructor.
        /// </summary>
        public CmSchedulerServiceFault(string message)
        {
            if (message == null)
                throw new ArgumentNullException("message");

            m_Message = message;
        }

        public CmSchedulerServiceFault(string message, string errorReason)
        {
            if (message == null)
                throw new ArgumentNullException("message");

            if (errorReason == null)
                throw new ArgumentException("errorReason");

            m_Message = message;
            m_ErrorReason = errorReason;
        }

        public string Message
        {
            get
            {
                return m_Message;
            }
            set
            {
                m_Message = value;
            }
        }

        public string ErrorReason
        {
            get
            {
                return m_ErrorReason;
            }
            set
            {
                m_ErrorReason = value;
            }
        }

        #region Implementation of IExtensibleDataObject

        /// <summary>
        /// This keeps members that this contract does not know about, so a round trip through this
        /// type does not drop them.
        /// </summary>
        public ExtensionDataObject ExtensionData { get; set; }

        #endregion
    }
}
