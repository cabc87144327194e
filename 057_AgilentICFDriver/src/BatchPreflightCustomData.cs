/*
 * Holds per-batch preflight data: eluent consumption results keyed by string, plus the
 * HS7697ConfiguredButNotUsed flag, which is false until set.
 */
using System.Collections.Generic;
using Agilent.ICF.Common;
using Agilent.InstrumentControl.Interface;
using Mivotor.Chromeleon.DDK;
using Mivotor.Chromeleon.Symbols;

namespace Agilent.ICF.Driver
{
    // just a holder class for driver's custom data
    internal class BatchPreflightCustomData
    {
        public Dictionary<string, EluentConsumptionData> EluentConsumptionDataMap = new Dictionary<string, EluentConsumptionData>();
        public bool HS7697ConfiguredButNotUsed = false;
    }
}
