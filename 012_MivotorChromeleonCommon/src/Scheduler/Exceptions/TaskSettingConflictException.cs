/*
 * Exception type that adds nothing to Exception beyond its message constructor.
 */
using System;
namespace Mivotor.Chromeleon.Common.Scheduler.Exceptions
{
    public class TaskSettingConflictException : Exception
    {
        public TaskSettingConflictException(string message) : base(message) {}
    }
}
