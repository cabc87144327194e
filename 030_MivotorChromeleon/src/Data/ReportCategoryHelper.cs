/*
 * Turns a list of report category names into availability flags. The names are matched
 * case-insensitively. Several aliases set the same flag, unknown names are ignored, and a flag
 * once set stays true.
 */
using System.Collections.Generic;

namespace Mivotor.Chromeleon.Data;

/// <summary>
/// Helper class to convert report categories.
/// For future use. Currently the categories are passed around based on strings.
/// I will leave it here so that we have a place for all of this logic.
/// </summary>
internal class ReportCategoryHelper
{
    public ReportCategoryHelper(IEnumerable<string> categories)
    {
        ApplyCategoryStates(categories);
    }

    /// <summary>
    /// A null collection or a null entry throws when it is read. Duplicates do no harm, since each
    /// one just sets true again. For example "PeakTab" and "component" both set
    /// ComponentCategoryAvailable.
    /// </summary>
    private void ApplyCategoryStates(IEnumerable<string> categories)
    {
        foreach (var category in categories)
        {
            switch (category.ToLowerInvariant())
            {
                case "chm":
                    ChromatogramCategoryAvailable = true;
                    break;

                case "peaktab":
                case "component":
                    ComponentCategoryAvailable = true;
                    break;

                case "uipeakgroup":
                    UnidentifiedPeakGroupCategoryAvailable = true;
                    break;

                case "audit":
                    AuditTrailCategoryAvailable = true;
                    break;

                case "precond":
                    PreconditionCategoryAvailable = true;
                    break;

                case "peak":
                    PeakCategoryAvailable = true;
                    break;

                case "seq":
                    SequenceCategoryAvailable = true;
                    break;

                case "smp":
                case "injection":
                    SampleCategoryAvailable = true;
                    break;

                case "sst":
                case "sstresult":
                    SstCategoryAvailable = true;
                    break;
            }
        }
    }

    /// <summary>
    /// Every flag stays false unless a matching name was passed to the constructor.
    /// </summary>
    public bool ChromatogramCategoryAvailable { get; private set; }
    public bool SequenceCategoryAvailable { get; private set; }
    public bool ComponentCategoryAvailable { get; private set; }
    public bool UnidentifiedPeakGroupCategoryAvailable { get; private set; }
    public bool SampleCategoryAvailable { get; private set; }
    public bool PeakCategoryAvailable { get; private set; }
    public bool SstCategoryAvailable { get; private set; }
    public bool AuditTrailCategoryAvailable { get; private set; }
    public bool PreconditionCategoryAvailable { get; private set; }
}
