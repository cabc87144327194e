/*
 * An exception type that carries nothing beyond its message text.
 */
namespace Mivotor.ObjectAuditTrail
{
    class RollbackException : System.Exception
    {
        public RollbackException(string message)
            : base(message)
        { }
    }
}
