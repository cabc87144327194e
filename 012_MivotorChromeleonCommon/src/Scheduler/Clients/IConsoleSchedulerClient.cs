/*
 * Copies from one source URI to one or several targets, and defines the unit-test flag that other
 * client interfaces extend.
 */
using System;

namespace Mivotor.Chromeleon.Common.Scheduler.Clients
{
    public interface IConsoleSchedulerClient
    {
        void Copy(Uri sourceUri, Uri targetUri);
        void Copy(Uri sourceUri, Uri[] targetUris);
    }

    public interface IUnitTestClient
    {
        bool UnitTest { get; set; }
    }
}
