/*
 * Supplies the unit and header formulas for a chromatogram metadata variable chosen by Name. The
 * unit formula is found through the chromatogram in the call's report context, via the metadata
 * item whose short name matches. If any link in that chain is missing, the base class result is
 * used instead. The header formula is simply the quoted Name.
 */
using System;
using System.Linq;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Mivotor.Chromeleon.RawData;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Chromatogram
{
    internal class MetadataParameters : MetadataParametersBase
    {
        public override string GetUnitFormula(VariableCall call)
        {
            if (!String.IsNullOrEmpty(Name))
            {
                IReportObject reportObject = call.Context;
                Data.IChromatogram chromatogram = ParameterEditorControlUtilities.TryGetChromatogram(reportObject);
                // The chromatogram, its signal reader and that reader's metadata can each be null;
                // any missing one skips the lookup.
                if (chromatogram != null && chromatogram.SignalReader != null
                    && chromatogram.SignalReader.Metadata != null)
                {
                    var metadataItems = chromatogram.SignalReader.Metadata.MetadataItems;
                    // If no item has this short name, the base result is used; the match ignores
                    // case.
                    IMetadataItem metadataItem = metadataItems.FirstOrDefault(i => string.Equals(i.ShortName, Name,
                                                                                                 StringComparison.OrdinalIgnoreCase));
                    if (metadataItem != null)
                    {
                        // The unit is returned through Quote, so it enters the formula as a string
                        // literal.
                        return metadataItem.Unit.Quote();
                    }
                }
            }
            // Reached when Name is empty, when no chromatogram or metadata is available, or when
            // no item matches.
            return base.GetUnitFormula(call);
        }

        public override string GetHeaderFormula(VariableCall call)
        {
            // For example, a Name of Pressure gives a header formula of Pressure quoted, whether
            // or not such a metadata item exists.
            if (!String.IsNullOrEmpty(Name))
            {
                return Name.Quote();
            }
            return base.GetHeaderFormula(call);
        }
    }
}
