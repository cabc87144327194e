// Written from the callers in 039 (the sequence wizard's pages and SequenceWizard.ApplyRunContext).
using Mivotor.Chromeleon.Help;

namespace Mivotor.Chromeleon.VisualComponents
{
    /// <summary>
    /// A control on a page of the sequence wizard: the wizard hands it the shared context once, and asks it
    /// for the help topic of its page.
    /// </summary>
    public interface ISequenceWizardControl
    {
        /// <summary>Joins the control to the context the pages share.</summary>
        void Initialize(ISequenceWizardContext context);

        /// <summary>The help topic of the page the control stands on.</summary>
        HelpTopicId HelpId { get; }
    }
}
