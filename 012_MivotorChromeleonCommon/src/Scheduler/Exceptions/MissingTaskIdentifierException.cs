/*
 * Thrown by Identifier comparison when an item's identifier is null.
 */
using System;

namespace Mivotor.Chromeleon.Common.Scheduler.Exceptions
{
  [Serializable]
  class MissingTaskIdentifierException : Exception
  {
    public MissingTaskIdentifierException()
    {
    }
  }
}
