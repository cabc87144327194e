/*
 * Wizard page contract: a page is initialized from the run context and supplies a title, a
 * description and a help topic.
 */
using Mivotor.Chromeleon.Help;

namespace Mivotor.Chromeleon.VisualComponents.Procedures
{
    internal interface IProcedureWizardControl
    {
        void Initialize(IProcedureRunContext context);

        string Title { get; }

        string Description { get; }

        HelpTopicId HelpId { get; }
    }
}
