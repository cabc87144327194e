/*
 * Abstracts reading the current time as a DateTimeOffset behind an interface.
 */
using System;

namespace Mivotor.Chromeleon.Data.Common
{
    public interface ITimeProvider
    {
        DateTimeOffset Now { get; }
    }
}
