/*
 * Numbers peak groups as the UI shows them, counting only target compound groups. A group's number
 * is therefore its sorted position among target compound groups only.
 */
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.Data;
using Mivotor.Common.ReportFormula;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.PeakGroup
{
    public class UIPeakGroupReportObject : PeakGroupReportObject
    {
        public UIPeakGroupReportObject(IPeakGroup peakGroup, IInjection injection)
            : base(peakGroup, injection)
        { 
        }

        protected override IEnumerable<IPeakGroup> GetRelevantPeakGroups()
        {
            // Filters the parent list, so the number skips groups of every other type.
            return PeakGroupList.Where(p => p.GroupType == PeakGroupType.TargetCompound);
        }
    }
}
