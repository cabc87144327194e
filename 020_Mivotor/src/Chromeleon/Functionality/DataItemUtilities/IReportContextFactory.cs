using System;
using Mivotor.Chromeleon.Authentication;
using Mivotor.Chromeleon.Configuration;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Method;
using Mivotor.Chromeleon.ReportFormula;
using Mivotor.Chromeleon.Symbols;
using Mivotor.Chromeleon.Xml.Common;
using Mivotor.SymbolInformation;
using Mivotor.Chromeleon.Core;
using Mivotor.ReportFormula;

namespace Mivotor.Chromeleon.Functionality.DataItemUtilities
{
    /// <summary>
    /// Provides methods for accessing the IDS report context types.
    /// </summary>
    public interface IReportContextFactory
    {
        /// <summary>
        /// Gets the IDS report context types.
        /// </summary>
        /// <returns></returns>
        Type[] GetTypes();
    }
}
