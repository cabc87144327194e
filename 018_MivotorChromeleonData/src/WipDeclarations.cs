// WORK IN PROGRESS (lead): declarations of 018's missing classes so that the method bodies can be compiled; each is
// being written for real in its own file, and this file goes when they are.
using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.Common.UserManagement.Core;

namespace Mivotor.Chromeleon.Data.DataQueries
{
    internal class DataHashCalculator : IDisposable
    {
        public DataHashCalculator(object rawDataFiles, object hashes, object sequences, object rawDataItemRepository) { throw new NotImplementedException(); }
        public void Dispose() { }
    }
}

namespace Mivotor.Chromeleon.Data
{

    partial class DbConnectionAdapter
    {
        public IEnumerable<IDataItem> ExecuteQuery(IInjectionQueryDataItem dataItem) { throw new NotImplementedException(); }
    }
}
