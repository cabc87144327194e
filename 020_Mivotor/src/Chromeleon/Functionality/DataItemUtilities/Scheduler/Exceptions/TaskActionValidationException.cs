/*
 * Signals that an action list failed validation, carrying only a message.
 */
using System;

namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.Exceptions
{
    internal class TaskActionValidationException : Exception
    {
        public TaskActionValidationException(string message) : base(message)
        {
        }
    }
}
