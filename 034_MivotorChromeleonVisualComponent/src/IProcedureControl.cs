/*
 * Controls that implement this receive an editor context, validate their view and name a help
 * topic.
 */
using Mivotor.Chromeleon.Help;

namespace Mivotor.Chromeleon.VisualComponents.Procedures
{
    internal interface IProcedureControl
    {
        void Initialize(IProcedureEditorContext context);

        bool ValidateView();

        HelpTopicId TopicId { get; }
    }
}
