using System;
using Mivotor.Chromeleon.Data.Chromeleon6DataAccess.Connection;
using Mivotor.Chromeleon.Symbols;
using Mivotor.Data;
using Mivotor.DataAccess;
using Mivotor.DataInterfaces;
using DataPoint = System.Tuple<double, int>;
using Mivotor.Common.Utilities;
using log4net;
using Mivotor.Data.Serialization;
using System.Diagnostics.Contracts;
using CM6SDKLib;
using Wintellect.PowerCollections;
using Mivotor.RawDataInterfaces;
using Mivotor.Chromeleon.Data.Chromeleon6DataAccess.Logging;
using Mivotor.InstrumentMethodInterfaces;

namespace Mivotor.Chromeleon.Data.Chromeleon6DataAccess.Mapping
{
    /// <summary>
    /// Imports the chromatograms of a CmSample into the given IInjection.
    /// </summary>
    internal interface IImportCm6Chromatograms
    {
        /// <summary>
        /// Both arguments are required: the target injection and the source sample.
        /// </summary>
        void ImportAllChromatograms(IInjection cm7Injection, CmSample cm6Sample);
    }
}
