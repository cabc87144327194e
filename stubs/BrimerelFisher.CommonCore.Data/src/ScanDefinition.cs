// Stands in for the scan filter parsing of the vendor raw file library BrimerelFisher.CommonCore.Data
// (not served by any registry). A filter is the scan type text split into tokens; one filter
// matches another when each of its tokens is found there, numbers compared within a tolerance.
using System;

namespace BrimerelFisher.CommonCore.Data.Business
{
    public class ScanDefinition
    {
        public static ScanDefinition FromString(string filter)
        {
            throw new NotImplementedException();
        }

        public string[] ToTokens()
        {
            throw new NotImplementedException();
        }

        public bool Match(ScanDefinition other, MassOptions options)
        {
            throw new NotImplementedException();
        }

        public bool MatchToScanType(string scanType)
        {
            throw new NotImplementedException();
        }
    }
}

namespace BrimerelFisher.Foundation.IO
{
    using BrimerelFisher.CommonCore.Data.Business;

    public class ScanFilter
    {
        public static ScanFilter FromString(string filter)
        {
            throw new NotImplementedException();
        }
    }
}
