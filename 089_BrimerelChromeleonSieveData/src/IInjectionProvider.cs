using System;
using Mivotor.Chromeleon.Data;

namespace Brimerel.Chromeleon.SieveData
{
    /// <summary>
    /// Finds an injection by its data vault and id, so that sieve parameters can resolve their
    /// reference injection (020's SieveExtensions gives one to the parameters it hands out).
    /// </summary>
    public interface IInjectionProvider
    {
        IInjection GetInjection(Uri dataVaultUri, Guid injectionId);
    }
}
