using System;
using Mivotor.Chromeleon.Common.UserManagement.Core;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition
{
    /// <summary>
    /// Exception thrown when user lacks required privilege in report definition
    /// </summary>
    public class ReportDefinitionAccessDeniedException : MissingPrivilegeException
    {
        /// <summary>
        /// This stays null when the constructor that takes only the exception is used.
        /// </summary>
        private readonly string m_Message;

        /// <summary>
        /// Creates a new instance of the ReportDefinitionAccessDeniedException class
        /// </summary>
        /// <param name="ex">Missing privilege exception</param>
        public ReportDefinitionAccessDeniedException(MissingPrivilegeException ex)
            : base(ex.PrivilegeId, ex.InnerException)
        {
        }

        /// <summary>
        /// Creates a new instance of the ReportDefinitionAccessDeniedException class
        /// </summary>
        /// <param name="message">Exception message</param>
        /// <param name="ex">Missing privilege exception</param>
        public ReportDefinitionAccessDeniedException(string message, MissingPrivilegeException ex)
            : base(ex.PrivilegeId, ex.InnerException)
        {
            // The caller's message replaces the base message only when it is neither null nor
            // empty.
            m_Message = message;
        }

        /// <summary>
        /// Get exception message
        /// </summary>
        public override string Message
        {
            get
            {
                // A null or empty custom message falls back to the base message built from the
                // privilege.
                if (string.IsNullOrEmpty(m_Message))
                    return base.Message;

                return m_Message;
            }
        }
    }
}
