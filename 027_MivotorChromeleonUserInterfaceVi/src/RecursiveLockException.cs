/*
 * Declares a two-level exception hierarchy whose types each accept a message alone or a message
 * with an inner exception.
 */
using System;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ElectronicReportDefinition
{
    public class RecursiveLockException : Exception
    {
        public RecursiveLockException( string message, Exception innerException )
            : base( message, innerException )
        { }

        public RecursiveLockException( string message )
            : base( message )
        { }
    }

    /// <summary>
    /// Derives from RecursiveLockException, so a handler for the base type also catches this one;
    /// put its catch first to handle it separately.
    /// </summary>
    public class RecursiveLockStaleDataException : RecursiveLockException
    {
        public RecursiveLockStaleDataException( string message, Exception innerException )
            : base( message, innerException )
        { }

        public RecursiveLockStaleDataException( string message )
            : base( message )
        { }
    }
}
