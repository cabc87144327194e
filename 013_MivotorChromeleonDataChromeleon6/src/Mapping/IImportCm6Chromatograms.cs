/*
 * Declares one operation that imports the chromatograms of a CM6 CmSample into an IInjection. The
 * DataPoint alias names a Tuple of double and int.
 */
using System;
using DataPoint = System.Tuple<double, int>;
using Mivotor.Common.Utilities;
using log4net;
using System.Diagnostics.Contracts;
using CM6SDKLib;
using Wintellect.PowerCollections;
using Mivotor.Chromeleon.Data.Chromeleon6DataAccess.Logging;

namespace Mivotor.Chromeleon.Data.Chromeleon6DataAccess.Mapping
{
    internal interface IImportCm6Chromatograms
    {
        void ImportAllChromatograms(IInjection cm7Injection, CmSample cm6Sample);
    }
}
