/*
 * Looks up transaction version numbers for a collection of item identifiers, writing the results
 * into the caller's dictionary keyed by Guid.
 */
using System;
using System.Collections.Generic;

using Mivotor.Chromeleon.Data.Configuration;

namespace Mivotor.Chromeleon.Data.Common
{
    public interface ILowLevelDataAccess
    {
        void GetTransactionVersionNumbers( string name, Chromeleon7DataVaultConnectionParameters parameters, ICollection<Guid> identifiers, IDictionary<Guid, long> txnResult );
    }
}
