/*
 * Assembly-internal exception that carries only a message text.
 */
namespace Mivotor.Chromeleon.Common.Scheduler.Exceptions
{
  using System;

  internal class ConsoleTcpAddressException : Exception
  {
    public ConsoleTcpAddressException(string message)
      : base(message)
    {
    }
  }
}
