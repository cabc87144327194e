/*
 * Bit flags for identification kinds; AllEvaluated is 1|2|4 = 7 and excludes NotEvaluatedGroups.
 */
using System;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities
{
   [Flags]
   public enum PeakIdentificationTypes
   {
      Components = 1,
      NamedPeakGroups = 2,
      TimedPeakGroups = 4,
      NotEvaluatedGroups = 8,
      AllEvaluated = Components | NamedPeakGroups | TimedPeakGroups
   }
}
