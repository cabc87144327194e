/*
 * Counts the holders of each XVault engine instance, so the engine stops only when its last holder
 * releases it. The counts live in a ConditionalWeakTable keyed by the engine, so an entry does not
 * keep the engine alive, and one lock guards both methods.
 */
#region Using Directives

using System.Collections.Generic;
using System.Security;
using System.Runtime.CompilerServices;

using log4net;

#endregion

namespace Mivotor.Chromeleon.Data.Server.Replication
{
    internal static class IXVaultEngineExtensions
    {
        private class RefCount
        {
            public int refCount = 0;
        }

        internal static void Retain(this IXVaultEngine xVaultEngine)
        {
            lock (s_RefCounts)
            {
                var rc = s_RefCounts.GetOrCreateValue(xVaultEngine);
                rc.refCount++;
            }
        }

        internal static void StopAsyncWhenAllReleased(this IXVaultEngine xVaultEngine)
        {
            lock (s_RefCounts)
            {
                var rc = s_RefCounts.GetOrCreateValue(xVaultEngine);
                if (rc.refCount > 0)
                {
                    rc.refCount--;
                    if(rc.refCount == 0)
                    {
                        s_RefCounts.Remove(xVaultEngine);
                        xVaultEngine.StopAsync();
                    }
                }
                else
                {
                    // A release with no recorded holders stops the engine at once;
                    // GetOrCreateValue has just added a zero entry, which stays in the table.
                    xVaultEngine.StopAsync();
                }
            }
        }

        private static readonly ConditionalWeakTable<IXVaultEngine, RefCount> s_RefCounts = new ConditionalWeakTable<IXVaultEngine, RefCount>();
    }
}
