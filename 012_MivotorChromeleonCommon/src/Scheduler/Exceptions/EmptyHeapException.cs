/*
 * Declares five exception types that add nothing to Exception except a distinct type, so callers
 * can catch each case separately. Only AdminTcpAddressException takes a message, and
 * ItemAlreadyQueuedException has no access modifier, so it is internal to the assembly.
 */
using System;

namespace Mivotor.Chromeleon.Common.Scheduler.Exceptions
{
    public class EmptyHeapException : Exception
    {
        public EmptyHeapException()
            : base()
        {
        }
    }

    public class AdminTcpAddressException : Exception
    {
        public AdminTcpAddressException(string message)
            : base(message)
        {
        }
    }

    class ItemAlreadyQueuedException : Exception
    {
        public ItemAlreadyQueuedException()
            : base()
        {
        }
    }

    public class UnknownServiceStatusException : Exception
    {
        public UnknownServiceStatusException() : base()
        {
        }
    }

    public class ItemNotFoundException : Exception
    {
        public ItemNotFoundException()
            : base()
        {
        }
    }
}
