/*
 * Declares a serializable exception that carries a message and, optionally, the exception that
 * caused it.
 */
namespace Mivotor.Chromeleon.Data.Configuration.AuditTrail
{
    using System;

    [Serializable]
    public class AuditTrailException : Exception
    {
        public AuditTrailException(string message) : base(message) { }
        /// <summary>
        /// Passes the cause to the base class, so it stays available as InnerException.
        /// </summary>
        public AuditTrailException(string message, Exception innerException): base(message, innerException) { }
    }
}
