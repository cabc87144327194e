/*
 * Message-only exception; with no access modifier, the class is internal to its assembly.
 */
using System;

namespace Mivotor.Chromeleon.Common.Scheduler.Exceptions
{
    class InstrumentsTcpAddressException : Exception
    {
        public InstrumentsTcpAddressException(string message)
            : base(message)
        { }
    }
}
