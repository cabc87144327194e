/*
 * Describes the formula context of the non-targeted MS frame table: its name and help topic go to
 * the shared base, and only the frame category is added, not the standard variables.
 */
namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.NonTargetedMS
{
    using Mivotor.Chromeleon.Evaluation.ReportCategories.ReportContext;
    using Mivotor.Chromeleon.Help;
    using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.SharedClasses;

    internal class FrameTableContextDescription : ReportTableContextDescriptionBase
    {
        internal FrameTableContextDescription()
            : base(FrameTableResource.TableContextName, HelpTopicId.NonTargeted_FrameTable)
        {
            this.AddNonTargetedMSFrameCategory();
        }
    }
}
